/*
 * Registers two single shared services: scene navigation, built by the container, and audio,
 * created eagerly as a component on a new GameObject named AudioService under this installer's
 * transform.
 */
using Code.Audio;
using UnityEngine;
using Zenject;

namespace Code.Infrastructure.Installers
{
    public class GameInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            BindAudioService();
            BindSceneNavigationService();
        }

        private void BindSceneNavigationService() =>
            Container.Bind<SceneNavigationService>()
                .AsSingle();

        private void BindAudioService()
        {
            // NonLazy creates the audio object at install time instead of on first injection.
            Container.Bind<AudioService>()
                .FromNewComponentOnNewGameObject()
                .WithGameObjectName("AudioService")
                .UnderTransform(transform)
                .AsSingle()
                .NonLazy();
        }
    }
}
