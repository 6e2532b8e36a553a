public static class MenuScene
{
	public static void Build() { }
	public static void Play(string[] args) { }
}
