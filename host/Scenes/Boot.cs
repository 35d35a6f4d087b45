// The "boot" scene: the first scene, whose AutoSceneLoader loads "menu" and initialises ads.
namespace Host.Scenes
{
    public static class Boot
    {
        public static void Build()
        {
            Host.Build.Go("AutoSceneLoader", null, typeof(AutoSceneLoader));
        }
    }
}
