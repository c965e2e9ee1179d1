// The scene builders: what Unity's scene files hold for Bootstrap, StartMenu and Main, built from
// code with the real classes of the game and every serialized field they read.
using System.Collections.Generic;
using Code.ActivityTasks;
using Code.Audio;
using Code.Infrastructure.Installers;
using Code.LentaMiniGame;
using Code.MiniGames;
using Code.MotherCallMiniGame;
using Code.Motivation;
using Code.Pause;
using Code.SandwichMiniGame;
using Code.TypingLogic;
using Code.UI;
using Code.WalkingMiniGame;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using static Player.Build;

namespace Player
{
    internal static class Scenes
    {
        public static void Bootstrap()
        {
            GameObject root = Node("Bootstrap", null, active: false);
            SceneContext context = root.AddComponent<SceneContext>();
            context.Installers.Add(root.AddComponent<BootstrapInstaller>());
            root.AddComponent<EventSystem>();
            root.SetActive(true);
        }

        public static void StartMenu()
        {
            GameObject root = Node("StartMenu", null, active: false);
            root.AddComponent<SceneContext>();
            root.AddComponent<EventSystem>();
            GameObject window = Node("StartMenuWindow", root);
            window.AddComponent<StartMenuWindow>()
                .Set("_startButton", Button(window, "StartButton", 0f, 0f, "Начать"))
                .Set("_exitButton", Button(window, "ExitButton", 0f, -120f, "Выйти"));
            root.SetActive(true);
        }

        public static void MainScene()
        {
            GameObject root = Node("Main", null, active: false);
            SceneContext context = root.AddComponent<SceneContext>();
            MainSceneInstaller installer = root.AddComponent<MainSceneInstaller>();
            context.Installers.Add(installer);
            root.AddComponent<EventSystem>();

            PauseService pause = Node("PauseService", root).AddComponent<PauseService>();
            MotivationService motivation = Node("MotivationService", root).AddComponent<MotivationService>();
            MiniGameCoordinator coordinator = Node("MiniGameCoordinator", root).AddComponent<MiniGameCoordinator>();
            ActivityTaskService tasks = Node("ActivityTaskService", root).AddComponent<ActivityTaskService>();
            ActivityTaskAudio taskAudio = Node("ActivityTaskAudio", root).AddComponent<ActivityTaskAudio>();
            Node("MusicPlayback", root).AddComponent<MusicPlayback>().Set("_cue", Cue("Music/Background"));

            GameObject apartment = Node("Apartment", root);
            Button laptopButton = ApartmentButton(apartment, "LaptopButton", 0f, -100f);
            Button phoneButton = ApartmentButton(apartment, "PhoneButton", 300f, -100f);
            Button motherCallButton = ApartmentButton(apartment, "MotherCallButton", 450f, -100f);
            Button fridgeButton = ApartmentButton(apartment, "FridgeButton", -600f, 0f);
            Button doorButton = ApartmentButton(apartment, "DoorButton", 700f, 0f);
            GameObject inputBlocker = Image(root, "InputBlocker").gameObject;

            TypingMiniGameWindow typing = Typing(root, coordinator, laptopButton, out DisplayText displayText, out TypingMiniGameInput typingInput);
            LentaMiniGameWindow lenta = Lenta(root, coordinator, phoneButton);
            MotherCallMiniGameWindow motherCall = MotherCall(root, coordinator, motherCallButton);
            SandwichMiniGameWindow sandwich = Sandwich(root, coordinator, fridgeButton);
            WalkingMiniGameWindow walking = Walking(root, coordinator, doorButton);
            GameObject transitionBlocker = Image(root, "TransitionBlocker").gameObject;
            GameObject hud = Hud(root, pause);

            installer.Set("_displayText", displayText).Set("_typingMiniGameInput", typingInput)
                .Set("_motivationService", motivation).Set("_activityTaskService", tasks);
            motivation.Set("_typingWindow", typing).Set("_displayText", displayText).Set("_pauseService", pause);
            coordinator.Set("_inputBlocker", inputBlocker).Set("_transitionBlocker", transitionBlocker).Set("_pauseService", pause);
            tasks.Set("_coordinator", coordinator).Set("_typingWindow", typing).Set("_pauseService", pause)
                .Set("_motivationService", motivation).Set("_activities", new[]
                {
                    Activity("Лента", lenta, new Color(0.4f, 0.6f, 1f), "LentaIcon", "SFX/TaskNotification", false),
                    Activity("Звонок мамы", motherCall, new Color(1f, 0.5f, 0.6f), "MotherCallIcon", "SFX/Ringtone", true),
                    Activity("Бутерброд", sandwich, new Color(1f, 0.8f, 0.3f), "SandwichIcon", "SFX/TaskNotification", false),
                    Activity("Прогулка", walking, new Color(0.4f, 0.9f, 0.5f), "WalkingIcon", "SFX/TaskNotification", false),
                });
            taskAudio.Set("_pauseService", pause).Set("_motivationService", motivation).Set("_motherCallWindow", motherCall);

            GameObject flow = Node("FlowTutorial", root);
            GameObject flowPanel = Image(flow, "FlowTutorialPanel").gameObject;
            Text(flowPanel, "FlowTutorialText", "Поток! Пока вы печатаете без перерыва, могут появляться задачи.", 0f, 60f);
            flow.AddComponent<FlowTutorialWindow>().Set("_pauseService", pause).Set("_panel", flowPanel)
                .Set("_confirmButton", Button(flowPanel, "FlowConfirmButton", 0f, -80f, "Понятно"));

            GameObject gameOver = Node("GameOver", root);
            GameObject defeat = Image(gameOver, "DefeatPanel").gameObject;
            Text(defeat, "DefeatText", "Мотивация закончилась", 0f, 60f);
            GameObject victory = Image(gameOver, "VictoryPanel").gameObject;
            Text(victory, "VictoryText", "Текст набран!", 0f, 60f);
            gameOver.AddComponent<GameOverWindow>().Set("_motivationService", motivation).Set("_panel", defeat)
                .Set("_victoryPanel", victory).Set("_coordinator", coordinator).Set("_gameplayHud", hud)
                .Set("_loseRestartButton", Button(defeat, "LoseRestartButton", 0f, -80f, "Заново"))
                .Set("_winRestartButton", Button(victory, "WinRestartButton", 0f, -80f, "Заново"));
            root.SetActive(true);
        }

        private static Button ApartmentButton(GameObject apartment, string name, float x, float y)
        {
            Button button = Button(apartment, name, x, y);
            Image border = Image(button.gameObject, name + "Border");
            Animator animator = border.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = Controller("BorderGlow");
            button.gameObject.AddComponent<HoverBorder>().Set("_border", border).Set("_animator", animator);
            button.gameObject.AddComponent<ImageAlphaRaycast>();
            return button;
        }

        private static ActivityTaskDefinition Activity(string title, MiniGameWindow window, Color color, string icon, string notification, bool forced) =>
            new ActivityTaskDefinition().Set("_title", title).Set("_window", window).Set("_color", color).Set("_icon", Sprite(icon))
                .Set("_notificationSound", Cue(notification)).Set("_overdueReminderSound", Cue("SFX/OverdueReminder")).Set("_forceStart", forced);

        /// <summary>
        /// A window object with its panel, input, coordinator and buttons. Its prefabs go under an
        /// inactive holder, as Unity keeps prefabs out of play.
        /// </summary>
        private static T Window<T, TInput>(GameObject root, string name, MiniGameCoordinator coordinator, Button open, out GameObject panel, out TInput input)
            where T : MiniGameWindow where TInput : MiniGameInput
        {
            GameObject windowObject = Node(name, root);
            T window = windowObject.AddComponent<T>();
            panel = Image(windowObject, name + "Panel").gameObject;
            input = panel.AddComponent<TInput>();
            window.Set("_panel", panel).Set("_input", input).Set("_coordinator", coordinator).Set("_openButton", open);
            return window;
        }

        private static GameObject Prefabs(Component window) => Node("Prefabs", window.gameObject, active: false);

        private static TypingMiniGameWindow Typing(GameObject root, MiniGameCoordinator coordinator, Button open, out DisplayText displayText, out TypingMiniGameInput input)
        {
            TypingMiniGameWindow window = Window<TypingMiniGameWindow, TypingMiniGameInput>(root, "Typing", coordinator, open, out GameObject panel, out input);
            GameObject display = Node("DisplayText", panel);
            var rows = new TMP_Text[4];
            for (int index = 0; index < rows.Length; index++)
            {
                rows[index] = Text(display, "Row" + (index + 1), string.Empty, -220f, 90f - index * 60f);
                rows[index].gameObject.Size(440f, 60f).pivot = new Vector2(0f, 0.5f);
                rows[index].gameObject.AddComponent<TMP_SpriteAnimator>();
            }
            Image cursor = Image(display, "Cursor", active: false);
            Image highlight = Image(display, "ErrorHighlight", active: false);
            Image underline = Image(highlight.gameObject, "ErrorUnderline", 0f, -30f);
            var mask = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
            mask.name = "TextMask";
            for (int frame = 0; frame < 6; frame++) mask.spriteCharacterTable.Add(new TMP_SpriteCharacter { name = "Mask" + frame });
            displayText = display.AddComponent<DisplayText>();
            displayText.Rows = rows;
            displayText.Set("_cursor", cursor).Set("_errorHighlight", highlight).Set("_errorUnderline", underline)
                .Set("_errorOpacity", highlight.gameObject.AddComponent<CanvasGroup>()).Set("_maskSpriteAsset", mask);
            return window.Set("_closeButton", Button(panel, "TypingCloseButton", 400f, 250f));
        }

        private static LentaMiniGameWindow Lenta(GameObject root, MiniGameCoordinator coordinator, Button open)
        {
            LentaMiniGameWindow window = Window<LentaMiniGameWindow, LentaMiniGameInput>(root, "Lenta", coordinator, open, out GameObject panel, out LentaMiniGameInput input);
            var previews = new Image[3];
            var found = new GameObject[3];
            for (int index = 0; index < 3; index++)
            {
                previews[index] = Image(panel, "TargetPreview" + (index + 1), -450f, 200f - index * 150f);
                found[index] = Image(previews[index].gameObject, "Found" + (index + 1)).gameObject;
            }
            GameObject viewport = Node("Viewport", panel);
            viewport.Size(600f, 700f);
            GameObject feed = Node("Feed", viewport);
            feed.Size(600f, 1500f);
            GameObject left = Node("LeftColumn", feed, -150f);
            GameObject right = Node("RightColumn", feed, 150f);
            GameObject prefabs = Prefabs(window);
            var pictures = new List<GameObject>();
            for (int index = 1; index <= 6; index++)
            {
                ViralPicture picture = Image(prefabs, "Picture" + index).gameObject.AddComponent<ViralPicture>();
                picture.Set("likeView", Image(picture.gameObject, "Like", 100f, -140f).gameObject);
                picture.gameObject.Size(280f, 350f);
                pictures.Add(picture.gameObject);
            }
            ContentController content = feed.AddComponent<ContentController>().Set("viralImagePrefabs", pictures).Set("container", feed.Rect())
                .Set("leftColumn", left.Rect()).Set("rightColumn", right.Rect()).Set("targetPreviews", previews).Set("foundMarkers", found);
            input.Set("_content", content);
            return window.Set("_content", content).Set("_closeButton", Button(panel, "LentaCloseButton", 400f, 350f));
        }

        private static MotherCallMiniGameWindow MotherCall(GameObject root, MiniGameCoordinator coordinator, Button open)
        {
            MotherCallMiniGameWindow window = Window<MotherCallMiniGameWindow, MotherCallMiniGameInput>(root, "MotherCall", coordinator, open, out GameObject panel, out MotherCallMiniGameInput input);
            GameObject callButtons = Node("CallButtons", panel);
            Button accept = Button(callButtons, "AcceptButton", -150f, -200f);
            Button decline = Button(callButtons, "DeclineButton", 150f, -200f);
            GameObject bubbleObject = Node("Bubbles", panel);
            var bubbles = new List<Bubble>();
            for (int index = 1; index <= 5; index++)
                bubbles.Add(Image(bubbleObject, "Bubble" + index, 0f, 250f - index * 90f).gameObject.AddComponent<Bubble>());
            BubbleController controller = bubbleObject.AddComponent<BubbleController>().Set("bubbles", bubbles);
            input.Set("_window", window).Set("_bubbles", controller);
            return window.Set("_closeButton", decline).Set("_bubbles", controller).Set("_callButtons", callButtons)
                .Set("_acceptButton", accept).Set("_declineButton", decline)
                .Set("_acceptFeedback", CallFeedback(accept)).Set("_declineFeedback", CallFeedback(decline));
        }

        private static CallButtonFeedback CallFeedback(Button button) =>
            button.gameObject.AddComponent<CallButtonFeedback>().Set("_button", button).Set("_visual", button.gameObject.Rect())
                .Set("_brightness", button.gameObject.AddComponent<CanvasGroup>());

        private static SandwichMiniGameWindow Sandwich(GameObject root, MiniGameCoordinator coordinator, Button open)
        {
            SandwichMiniGameWindow window = Window<SandwichMiniGameWindow, SandwichMiniGameInput>(root, "Sandwich", coordinator, open, out GameObject panel, out SandwichMiniGameInput input);
            GameObject plate = Image(panel, "Plate", 0f, -150f).gameObject;
            GameObject prefabs = Prefabs(window);
            string[] names = { "Bread", "Butter", "Cheese", "Ham", "Lettuce" };
            var layers = new List<GameObject>();
            var ingredients = new Draggable[names.Length];
            for (int index = 0; index < names.Length; index++)
            {
                layers.Add(Image(prefabs, names[index] + "Layer", 0f, index * 20f).gameObject);
                GameObject ingredient = Image(panel, names[index], -400f + index * 200f, 200f).gameObject;
                Image ghost = Image(ingredient, names[index] + "Ghost");
                ingredients[index] = ingredient.AddComponent<Draggable>().Set("_image", ghost).Set("_rectTransform", ghost.rectTransform);
                ingredient.AddComponent<Ingredient>().Layer = index;
            }
            DropArea dropArea = plate.AddComponent<DropArea>().Set("_sandwichLayers", layers).Set("_masterOfSandwich", plate.Rect());
            input.Set("_dropArea", dropArea).Set("_ingredients", ingredients);
            return window.Set("_dropArea", dropArea).Set("_ingredients", ingredients).Set("_closeButton", Button(panel, "SandwichCloseButton", 400f, 300f));
        }

        private static WalkingMiniGameWindow Walking(GameObject root, MiniGameCoordinator coordinator, Button open)
        {
            WalkingMiniGameWindow window = Window<WalkingMiniGameWindow, WalkingMiniGameInput>(root, "Walking", coordinator, open, out GameObject panel, out WalkingMiniGameInput input);
            GameObject street = Node("WalkingGame", panel);
            Animator background = Image(street, "Background").gameObject.AddComponent<Animator>();
            background.runtimeAnimatorController = Controller("StreetScroll");
            GameObject actors = Node("Actors", street);
            GameObject prefabs = Prefabs(window);
            WalkingActor walker = Actor(actors, "Walker", "Walk");
            var passers = new[] { Actor(prefabs, "Passer1", "PasserWalk"), Actor(prefabs, "Passer2", "PasserWalk") };
            WalkingGame game = street.AddComponent<WalkingGame>().Set("_player", walker).Set("_passerPrefabs", passers)
                .Set("_actorsRoot", actors.Rect()).Set("_backgroundAnimator", background)
                .Set("_timerText", Text(panel, "WalkingTimer", string.Empty, 0f, 300f));
            Node("StreetMusic", panel).AddComponent<MusicPlayback>().Set("_cue", Cue("Music/Street")).Set("_restorePreviousMusic", true);
            input.Set("_game", game);
            return window.Set("_game", game).Set("_closeButton", Button(panel, "WalkingCloseButton", 400f, 300f));
        }

        private static WalkingActor Actor(GameObject parent, string name, string animation)
        {
            GameObject actor = Image(parent, name).gameObject;
            actor.Size(120f, 200f);
            Animator animator = actor.AddComponent<Animator>();
            animator.runtimeAnimatorController = Controller(animation);
            return actor.AddComponent<WalkingActor>().Set("_animator", animator);
        }

        private static GameObject Hud(GameObject root, PauseService pause)
        {
            GameObject hud = Node("Hud", root);
            GameObject motivation = Node("Motivation", hud, -600f, 350f);
            motivation.AddComponent<MotivationView>().Set("_fillMask", Image(motivation, "MotivationFill").rectTransform)
                .Set("_valueText", Text(motivation, "MotivationText", string.Empty));
            GameObject progress = Node("Progress", hud, -600f, 300f);
            progress.AddComponent<TypingProgressView>().Set("_fillMask", Image(progress, "ProgressFill").rectTransform)
                .Set("_valueText", Text(progress, "ProgressText", string.Empty));
            GameObject flow = Node("Flow", hud, -600f, 250f);
            flow.AddComponent<FlowIndicatorView>().Set("_icon", Image(flow, "FlowIcon"));

            GameObject notifications = Node("TaskNotifications", hud, 600f, 300f);
            notifications.AddComponent<ActivityTaskNotificationsView>()
                .Set("_template", TaskTemplate(notifications, "TaskTemplate")).Set("_container", Node("Tasks", notifications).transform)
                .Set("_forcedTemplate", TaskTemplate(notifications, "ForcedTaskTemplate")).Set("_forcedContainer", Node("ForcedTasks", notifications, 0f, -200f).transform);

            GameObject pauseObject = Node("Pause", hud, 700f, 400f);
            Button pauseButton = Button(pauseObject, "PauseButton");
            Animator pauseAnimator = pauseButton.gameObject.AddComponent<Animator>();
            GameObject pausePanel = Image(pauseObject, "PausePanel", -700f, -400f).gameObject;
            Text(pausePanel, "PauseText", "Пауза");
            PauseWindow pauseWindow = pauseObject.AddComponent<PauseWindow>().Set("_pauseService", pause).Set("_panel", pausePanel)
                .Set("_pauseButton", pauseButton).Set("_buttonAnimator", pauseAnimator)
                .Set("_pauseAnimation", Controller("PauseIcon")).Set("_playAnimation", Controller("PlayIcon"));

            GameObject settings = Node("SoundSettings", hud, 600f, 400f);
            GameObject settingsPanel = Image(settings, "SettingsPanel", -600f, -400f).gameObject;
            settings.AddComponent<SoundSettingsWindow>().Set("_pauseService", pause).Set("_pauseWindow", pauseWindow)
                .Set("_panel", settingsPanel).Set("_settingsButton", Button(settings, "SettingsButton"))
                .Set("_soundSlider", Node("SoundSlider", settingsPanel, 0f, 50f).AddComponent<Slider>())
                .Set("_musicSlider", Node("MusicSlider", settingsPanel, 0f, -50f).AddComponent<Slider>());
            return hud;
        }

        private static ActivityTaskView TaskTemplate(GameObject parent, string name)
        {
            GameObject template = Node(name, parent, active: false);
            Image icon = Image(template, "Icon");
            return template.AddComponent<ActivityTaskView>().Set("_icon", icon).Set("_iconAnimator", icon.gameObject.AddComponent<Animator>())
                .Set("_timerTrack", Image(template, "TimerTrack", 0f, -60f)).Set("_timerGap", Image(template, "TimerGap", 0f, -60f))
                .Set("_timerFill", Image(template, "TimerFill", 0f, -60f));
        }
    }
}
