/*
 * Binds itself as the container's IInitializable, so once injection supplies the navigation
 * service, Zenject calls Initialize and the start menu scene loads.
 */
using Zenject;

namespace Code.Infrastructure.Installers
{
    public class BootstrapInstaller : MonoInstaller, IInitializable
    {
        private SceneNavigationService _navigation;
        
        [Inject]
        public void Construct(SceneNavigationService navigation)
        {
            _navigation = navigation;
        }
        
        public override void InstallBindings()
        {
            // Binding its own interfaces is what registers Initialize with Zenject.
            Container
                .BindInterfacesTo<BootstrapInstaller>()
                .FromInstance(this)
                .AsSingle();
        }

        public void Initialize()
        {
            _navigation.OpenMenu();
        }
    }
}
