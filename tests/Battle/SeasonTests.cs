using ImmortalSword.Asset;
using ImmortalSword.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>
    /// The battle's backdrop: SeasonController turns spring, summer, autumn and winter every minute, fading the
    /// fore sprite over the back one; spring, autumn and winter play their particles (the example's "season"
    /// effect), summer none; a boss fight holds night.
    /// </summary>
    public class SeasonTests : BattleWorld
    {
        private const int Minute = 3600;

        private static SeasonController Seasons => BattleSystem.SeasonController;

        private static Sprite Sprite(string season)
        {
            var result = Loader.LoadSeasonSprite(season, null);
            Host.Frame();
            return result.Value;
        }

        private static void Shows(string fore, string back)
        {
            Assert.Same(Sprite(fore), Seasons.foreSeasonRenderer.sprite);
            Assert.Same(back == null ? null : Sprite(back), Seasons.backSeasonRenderer.sprite);
        }

        [Fact]
        public void SeasonsTurnEveryMinuteFadingTheirSpritesWithTheirParticles()
        {
            Shows("spring", null);
            Assert.Equal(1, Effects("season"));
            var fade = Seasons.GetComponent<Animator>();
            Assert.Equal(0, fade.LastState);

            // The minute runs from the scene's start, a little before the world is handed over.
            Host.Frames(Minute - 200);
            Shows("spring", null);
            RunUntil(() => Seasons.backSeasonRenderer.sprite != null, 200);
            Shows("summer", "spring");
            Assert.Equal(Animator.StringToHash("ChangeAlpha"), fade.LastState);
            // Summer has no particles: spring's stop emitting and go a second later.
            Host.Frames(70);
            Assert.Equal(0, Effects("season"));

            Host.Frames(Minute);
            Shows("autumn", "summer");
            Assert.Equal(1, Effects("season"));
        }

        [Fact]
        public void ABossHoldsNightUntilTheGameIsReleased()
        {
            StartToPlayerRound();
            RunLua("LuaBattle.OnEnterBoss()");
            Host.Frame();
            Shows("night", "spring");
            Assert.True(Seasons.IsNight);
            Host.Frames(70);
            Assert.Equal(0, Effects("season"));
            Host.Frames(Minute);
            Shows("night", "spring");

            RunLua("LuaBattle.GameStop()");
            Host.Frame();
            Assert.False(Seasons.IsNight);
            Assert.Same(Sprite("night"), Seasons.backSeasonRenderer.sprite);
        }

        [Fact]
        public void LuaTurnsSwitchingAndParticlesOffAndTheQualityEventDropsParticlesOnLow()
        {
            RunLua("LuaBattle.SetSeasonEffectEnable(false)");
            Host.Frames(70);
            Assert.Equal(0, Effects("season"));
            RunLua("LuaBattle.SetSeasonEffectEnable(true)");
            Assert.Equal(1, Effects("season"));

            RunLua("CS.XLuaMessenger.Broadcast('EVENT_QUALITY', 1)");
            Host.Frames(70);
            Assert.Equal(0, Effects("season"));
            // On low quality, turning particles back on plays none.
            RunLua("LuaBattle.SetSeasonEffectEnable(false) LuaBattle.SetSeasonEffectEnable(true)");
            Assert.Equal(0, Effects("season"));
            RunLua("CS.XLuaMessenger.Broadcast('EVENT_QUALITY', 2)");
            Assert.Equal(1, Effects("season"));

            RunLua("LuaBattle.SetSeasonSwitchEnable(false)");
            Host.Frames(Minute + 60);
            Shows("spring", null);
            RunLua("LuaBattle.SetSeasonSwitchEnable(true)");
            Host.Frames(Minute + 10);
            Shows("summer", "spring");
        }
    }
}
