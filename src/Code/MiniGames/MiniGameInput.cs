/*
 * Base for mini-game input: enabling the component runs Subscribe and disabling it runs
 * Unsubscribe, so MiniGameWindow switches input by setting enabled.
 */
using UnityEngine;

namespace Code.MiniGames
{
    public abstract class MiniGameInput : MonoBehaviour
    {
        protected abstract void Subscribe();
        protected abstract void Unsubscribe();

        protected virtual void OnEnable() =>
            Subscribe();

        protected virtual void OnDisable() =>
            Unsubscribe();
    }
}
