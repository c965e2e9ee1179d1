/*
 * Binds the main scene's motivation service, activity task service, display text and typing input
 * as single instances taken from its inspector fields, and lets the container build TextComparer
 * with the inspector row length. The installer also binds itself as its own interfaces, though its
 * Initialize has no work.
 */
using Code.ActivityTasks;
using Code.Motivation;
using Code.TypingLogic;
using UnityEngine;
using Zenject;

namespace Code.Infrastructure.Installers
{
    public class MainSceneInstaller : MonoInstaller, IInitializable
    {
        [SerializeField] private DisplayText _displayText;
        [SerializeField] private TypingMiniGameInput _typingMiniGameInput;
        /// <summary>
        /// Row length handed to TextComparer; the Min attribute keeps the inspector value at 1 or
        /// more (default 18).
        /// </summary>
        [SerializeField, Min(1)] private int _rowMaxLength = 18;
        [SerializeField] private MotivationService _motivationService;
        [SerializeField] private ActivityTaskService _activityTaskService;

        public override void InstallBindings()
        {
            Container
                .BindInterfacesTo<MainSceneInstaller>()
                .FromInstance(this)
                .AsSingle();
            
            BindMotivationService();
            BindActivityTaskService();
            BindTypingMiniGame();
        }

        private void BindMotivationService()
        {
            Container
                .Bind<MotivationService>()
                .FromInstance(_motivationService)
                .AsSingle();
        }

        private void BindTypingMiniGame()
        {
            Container.Bind<DisplayText>()
                .FromInstance(_displayText)
                .AsSingle();

            // ToSelf lets the container construct TextComparer, with _rowMaxLength injected as a
            // constructor argument alongside any bound dependencies.
            Container.Bind<TextComparer>()
                .ToSelf()
                .AsSingle()
                .WithArguments(_rowMaxLength);
            
            Container.Bind<TypingMiniGameInput>()
                .FromInstance(_typingMiniGameInput)
                .AsSingle();
        }

        private void BindActivityTaskService()
        {
            Container
                .Bind<ActivityTaskService>()
                .FromInstance(_activityTaskService)
                .AsSingle();
        }

        /// <summary>
        /// Empty, so the self binding above adds no startup work.
        /// </summary>
        public void Initialize()
        {
        }
    }
}
