public static class EffectsScene
{
	public static void Build() { }
	public static void Play(string[] args) { }
}
