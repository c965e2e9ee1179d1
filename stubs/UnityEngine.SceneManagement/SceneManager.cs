// Stand-in for UnityEngine.SceneManagement's SceneManager: a load runs on the next frame, by the
// builder that the host program registered under the scene's name (see Engine.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestScene(sceneName);
    }
}
