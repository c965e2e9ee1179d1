/*
 * Uses the base MiniGameWindow behavior unchanged for the typing mini-game.
 */
using Code.MiniGames;

namespace Code.TypingLogic
{
    public class TypingMiniGameWindow : MiniGameWindow
    {
    }
}
