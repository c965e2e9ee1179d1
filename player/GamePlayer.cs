// Does Unity's part for the game: creates the ProjectContext with GameInstaller, loads Bootstrap,
// runs the frame loop and turns typed commands into input and a text picture of the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Code.Infrastructure.Installers;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace Player
{
    public sealed class GamePlayer
    {
        private readonly TextWriter _output;
        private bool _quit;

        public GamePlayer(TextWriter output) => _output = output;

        public bool HasQuit => _quit || Engine.QuitRequested;

        public void Start()
        {
            Engine.Reset();
            Engine.RegisterScene("Bootstrap", Scenes.Bootstrap);
            Engine.RegisterScene("StartMenu", Scenes.StartMenu);
            Engine.RegisterScene("Main", Scenes.MainScene);
            var projectContext = new GameObject("ProjectContext");
            projectContext.SetActive(false);
            ProjectContext context = projectContext.AddComponent<ProjectContext>();
            context.Installers.Add(projectContext.AddComponent<GameInstaller>());
            projectContext.SetActive(true);
            SceneManager.LoadSceneAsync("Bootstrap");
            // Bootstrap opens the start menu from its first frame, so the loads run on.
            for (int frame = 0; frame < 10 && (frame == 0 || Engine.IsLoadingScene); frame++) Engine.Frame();
        }

        /// <summary>
        /// Runs one command, then one more frame.
        /// </summary>
        public void Execute(string command)
        {
            _output.WriteLine("> " + command);
            string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            string rest = command.TrimStart().Substring(words[0].Length);
            string argument = rest.Length > 0 ? rest.Substring(1) : string.Empty;
            try
            {
                if (!Run(command, words, argument)) return;
            }
            catch (FormatException)
            {
                _output.WriteLine("not a number: " + argument);
            }
            catch (Exception exception)
            {
                // As in Unity, an exception in the game's handlers is logged and play goes on.
                Debug.LogException(exception);
            }
            if (!HasQuit) Engine.Frame();
        }

        /// <summary>
        /// Returns false for a command after which no frame runs.
        /// </summary>
        private bool Run(string command, string[] words, string argument)
        {
            switch (words[0])
            {
                case "quit":
                    _quit = true;
                    return false;
                case "wait":
                    for (int frame = Mathf.RoundToInt(Number(argument) * 60f); frame > 0 && !HasQuit; frame--) Engine.Frame();
                    break;
                case "type":
                    foreach (char character in argument)
                    {
                        Keyboard.current.QueueText(character);
                        Engine.Frame();
                    }
                    break;
                case "press":
                    KeyControl key = Key(argument);
                    if (key == null) _output.WriteLine("no key " + argument);
                    else key.QueuePress();
                    break;
                case "click":
                    WithObject(argument, target =>
                    {
                        PointerEventData data = Pointer(target);
                        Send<IPointerDownHandler>(target, handler => handler.OnPointerDown(data));
                        Send<IPointerUpHandler>(target, handler => handler.OnPointerUp(data));
                        Send<IPointerClickHandler>(target, handler => handler.OnPointerClick(data));
                    });
                    break;
                case "hover":
                    WithObject(argument, target => Send<IPointerEnterHandler>(target, handler => handler.OnPointerEnter(Pointer(target))));
                    break;
                case "leave":
                    WithObject(argument, target => Send<IPointerExitHandler>(target, handler => handler.OnPointerExit(Pointer(target))));
                    break;
                case "drag" when words.Length == 3:
                    WithObject(words[1], dragged => WithObject(words[2], drop => Drag(dragged, drop)));
                    break;
                case "scroll":
                    Mouse.current.QueueScroll(new Vector2(0f, Number(argument)));
                    break;
                case "slide" when words.Length == 3:
                    WithObject(words[1], target =>
                    {
                        if (target.TryGetComponent(out Slider slider)) slider.value = Number(words[2]);
                        else _output.WriteLine(words[1] + " is no slider");
                    });
                    break;
                case "show":
                    Show(argument);
                    break;
                default:
                    _output.WriteLine("unknown command: " + command);
                    return false;
            }
            return true;
        }

        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        private static KeyControl Key(string name)
        {
            Keyboard keyboard = Keyboard.current;
            switch (name)
            {
                case "1": return keyboard.digit1Key;
                case "2": return keyboard.digit2Key;
                case "3": return keyboard.digit3Key;
                case "num1": return keyboard.numpad1Key;
                case "num2": return keyboard.numpad2Key;
                case "num3": return keyboard.numpad3Key;
                case "up": return keyboard.upArrowKey;
                case "down": return keyboard.downArrowKey;
                case "w": return keyboard.wKey;
                case "s": return keyboard.sKey;
                default: return null;
            }
        }

        private void WithObject(string name, Action<GameObject> action)
        {
            GameObject target = Find(name);
            if (target == null) _output.WriteLine("no active object named " + name);
            else action(target);
        }

        /// <summary>
        /// The first active object of that name, or else of that name with (Clone), as an
        /// instantiated copy is named.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (string candidate in new[] { name, name + "(Clone)" })
                foreach (GameObject root in Engine.RootObjects)
                {
                    GameObject found = Find(root, candidate);
                    if (found != null) return found;
                }
            return null;
        }

        private static GameObject Find(GameObject gameObject, string name)
        {
            if (!gameObject.activeInHierarchy) return null;
            if (gameObject.name == name) return gameObject;
            for (int index = 0; index < gameObject.transform.childCount; index++)
            {
                GameObject found = Find(gameObject.transform.GetChild(index).gameObject, name);
                if (found != null) return found;
            }
            return null;
        }

        private static PointerEventData Pointer(GameObject target) =>
            new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = target.transform.position };

        private static void Drag(GameObject dragged, GameObject drop)
        {
            PointerEventData data = Pointer(dragged);
            data.pointerDrag = dragged;
            data.dragging = true;
            Send<IBeginDragHandler>(dragged, handler => handler.OnBeginDrag(data));
            data.position = drop.transform.position;
            Send<IDragHandler>(dragged, handler => handler.OnDrag(data));
            Send<IDropHandler>(drop, handler => handler.OnDrop(data));
            Send<IEndDragHandler>(dragged, handler => handler.OnEndDrag(data));
        }

        /// <summary>
        /// As Unity's event system does: to the active and enabled handlers of the nearest object,
        /// from the target up, that has any.
        /// </summary>
        private static void Send<T>(GameObject target, Action<T> send)
        {
            for (Transform current = target.transform; current != null; current = current.parent)
            {
                var handlers = new List<T>();
                foreach (T handler in current.gameObject.GetComponents<T>())
                    if (!(handler is Behaviour behaviour) || behaviour.isActiveAndEnabled) handlers.Add(handler);
                if (handlers.Count == 0) continue;
                foreach (T handler in handlers) send(handler);
                return;
            }
        }

        private void Show(string name)
        {
            _output.WriteLine(string.Format(CultureInfo.InvariantCulture, "time {0:0.00} s", Time.unscaledTime));
            if (name.Length > 0)
            {
                WithObject(name, target => Show(target, 0));
                return;
            }
            foreach (GameObject root in Engine.RootObjects)
                if (root.activeInHierarchy) Show(root, 0);
        }

        private void Show(GameObject gameObject, int depth)
        {
            var line = new StringBuilder(new string(' ', depth * 2)).Append(gameObject.name);
            Vector2 position = ((RectTransform)gameObject.transform).anchoredPosition;
            if (position != Vector2.zero) line.Append(" @").Append(position);
            foreach (Component component in gameObject.GetComponents<Component>()) Describe(component, line);
            _output.WriteLine(line);
            for (int index = 0; index < gameObject.transform.childCount; index++)
            {
                GameObject child = gameObject.transform.GetChild(index).gameObject;
                if (child.activeSelf) Show(child, depth + 1);
            }
        }

        /// <summary>
        /// The characters the label shows, as TMP lays them out; a sprite shows as #.
        /// </summary>
        public static string Shown(TMP_Text label)
        {
            label.ForceMeshUpdate();
            var shown = new StringBuilder();
            for (int index = 0; index < label.textInfo.characterCount; index++)
                shown.Append(label.textInfo.characterInfo[index].character);
            return shown.ToString();
        }

        private static void Describe(Component component, StringBuilder line)
        {
            switch (component)
            {
                case TMP_Text label:
                    string shown = Shown(label);
                    if (shown.Length > 0) line.Append(" \"").Append(shown).Append('"');
                    break;
                case Image image when !image.enabled:
                    line.Append(" [image off]");
                    break;
                case Image image:
                    line.Append(" [image ").Append(ColorUtility.ToHtmlStringRGBA(image.color));
                    if (image.sprite != null) line.Append(' ').Append(image.sprite.name);
                    if (image.fillAmount < 1f) line.Append(string.Format(CultureInfo.InvariantCulture, " fill {0:0.00}", image.fillAmount));
                    line.Append(']');
                    break;
                case Button button:
                    line.Append(button.interactable ? " [button]" : " [button, not interactable]");
                    break;
                case Slider slider:
                    line.Append(string.Format(CultureInfo.InvariantCulture, " [slider {0:0.00}]", slider.value));
                    break;
                case CanvasGroup group:
                    line.Append(string.Format(CultureInfo.InvariantCulture, " [alpha {0:0.00}]", group.alpha));
                    break;
                case Animator animator:
                    line.Append(" [animator ").Append(animator.runtimeAnimatorController != null ? animator.runtimeAnimatorController.name : "none")
                        .Append(string.Format(CultureInfo.InvariantCulture, " speed {0:0.##}", animator.speed))
                        .Append(animator.enabled ? "]" : ", off]");
                    break;
                case AudioSource source:
                    line.Append(" [audio ").Append(source.clip != null ? source.clip.name : "none")
                        .Append(source.isPaused ? " paused" : source.isPlaying ? " playing" : " stopped")
                        .Append(string.Format(CultureInfo.InvariantCulture, " volume {0:0.00}]", source.volume));
                    break;
            }
        }
    }
}
