/*
 * Loads the game or menu scene asynchronously, or quits the application, stopping all audio first.
 * IsLoading makes further loads and quitting no-ops while a load runs.
 */
using Code.Audio;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Code.Infrastructure
{
    public class SceneNavigationService
    {
        private readonly AudioService _audio;

        public bool IsLoading { get; private set; }

        public SceneNavigationService(AudioService audio)
        {
            _audio = audio;
        }

        public void StartGame() => Load("Main");
        public void OpenMenu() => Load("StartMenu");
        
        public void QuitGame()
        {
            if(IsLoading) return;

            _audio.StopAll();
            Application.Quit();
        }

        private void Load(string sceneName)
        {
            if(IsLoading) return;

            // Only the completion callback clears this flag, so repeated calls are ignored until
            // the scene has loaded.
            IsLoading = true;
            _audio.StopAll();
            _audio.SetPaused(false);
            Time.timeScale = 1;
            SceneManager.LoadSceneAsync(sceneName).completed += _ =>
            {
                // Unpause and timeScale reset are repeated on completion, so the new scene starts
                // running.
                Time.timeScale = 1;
                _audio.SetPaused(false);
                IsLoading = false;
            };
        }
    }
}
