public static class StoreScene
{
	public static void Build() { }
	public static void Play(string[] args) { }
}
