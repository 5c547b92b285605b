/*
 * Runs the command player on the Empty scene: it loads the scene, shows output, waits one game
 * second, and makes quit return false.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PlayerTests : GameTest
    {
        [Fact]
        public void EmptySceneAnswersShowWaitAndQuit()
        {
            Play("scene Empty", "show", "wait 1");
            Assert.Equal("Empty", Engine.CurrentScene);
            Assert.Contains("scene Empty", Output.ToString());
            Assert.InRange(Time.time, 0.99f, 1.05f);
            Assert.False(Commands.Run("quit"));
        }
    }
}
