// Stand-in for Unity's SceneManager: the load happens at the end of the frame (see Engine.LoadScene).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }
    }
}
