/*
 * Checks that a Harness started with default arguments reaches a start menu with no game session,
 * and that its new game button leads to the level map.
 */
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void NewGameFromTheStartMenuReachesTheLevelMap()
        {
            using var game = new Harness();
            game.Run("wait 8", "interact", "wait 3");
            Assert.Equal(GameState.NoGameSession, game.State);
            Assert.Contains("m_NewGameButton", game.Run("look"));
            game.Run("press m_NewGameButton", "wait 3");
            Assert.Equal(GameState.LevelSelect, game.State);
        }
    }
}
