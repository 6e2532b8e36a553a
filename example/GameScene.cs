public static class GameScene
{
	public static void Build() { }
	public static void Play(string[] args) { }
}
