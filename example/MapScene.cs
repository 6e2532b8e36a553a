public static class MapScene
{
	public static void Build() { }
	public static void Play(string[] args) { }
}
