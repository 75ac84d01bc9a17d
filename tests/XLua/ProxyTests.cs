/*
 * Checks that C# calls on the Lua proxies reach Lua. The Game component passes the pause state to
 * the main proxy. Each battle proxy method runs the Lua function of the same name with its
 * arguments. A missing Lua function raises a LuaException that names it. Lua state is set and read
 * through the DoLua and Lua<T> helpers that LuaWorld provides.
 */
using ImmortalSword;
using ImmortalSword.XLua.Interface;
using UnityEngine;
using XLua;
using Xunit;

namespace Tests.XLua
{
    public class ProxyTests : LuaWorld
    {
        [Fact]
        public void GameForwardsPauseAndResumeToTheMainProxy()
        {
            // The component is only created, never kept, because the test needs it to exist when
            // Host.Pause is called.
            new GameObject("Game").AddComponent<Game>();

            Host.Pause(true);
            Assert.True(Lua<bool>("CSharpProxy.MainProxy.paused"));
            Host.Pause(false);
            Assert.False(Lua<bool>("CSharpProxy.MainProxy.paused"));
        }

        [Fact]
        public void EveryBattleProxyCallReachesItsLuaFunctionWithItsArguments()
        {
            // Each handler is wrapped so that the call leaves its name and arguments behind.
            DoLua(@"calls = {}
                for name, f in pairs(CSharpProxy.BattleProxy) do
                    CSharpProxy.BattleProxy[name] = function(self, ...)
                        local args = {...}
                        if name == 'OnBuffEnable' then args[3] = args[3].x .. ',' .. args[3].y .. ',' .. args[3].z end
                        for i = 1, select('#', ...) do args[i] = tostring(args[i]) end
                        calls[name] = table.concat(args, ' ')
                        f(self, ...)
                    end
                end");
            // The proxy is fetched after the wrappers replace the table fields, so every call
            // below goes through them.
            var proxy = LuaInterfaceHelper.GetBattleProxy();

            proxy.Initial();
            proxy.Release();
            proxy.OnGameInit();
            proxy.OnGameStart();
            proxy.OnPlayerRoundStart();
            proxy.SpawnMonsters(1, 2, 3, 4, 5, 6, 7, 8);
            proxy.SkipSpawnMonsters();
            proxy.OnAlertChanged(true);
            proxy.OnGameOver(1, 2, 3, 4);
            proxy.OnGameRelease();
            proxy.OnHitUnit(2);
            proxy.OnMonsterUpdateHp(-30);
            proxy.OnMonsterDead(101u, 1.5f, 2.5f, true, false);
            proxy.OnLegionRetreat(2);
            proxy.OnAddSword();
            proxy.OnSplitSword();
            proxy.OnEmitStart();
            proxy.OnRuneCasted(3001u);
            proxy.OnBuffEnable(5, 3, new Vector3(1, 2, 3));
            proxy.OnBuffDisable(5);
            proxy.AddMaxTotalHp(100);
            proxy.AddTotalHp(40);

            // Handlers without arguments still leave an entry, because table.concat of an empty
            // table gives an empty string.
            Assert.Equal("", Lua<string>("calls.Initial"));
            Assert.Equal("", Lua<string>("calls.OnEmitStart"));
            Assert.Equal("1 2 3 4 5 6 7 8", Lua<string>("calls.SpawnMonsters"));
            Assert.Equal("true", Lua<string>("calls.OnAlertChanged"));
            Assert.Equal("1 2 3 4", Lua<string>("calls.OnGameOver"));
            Assert.Equal("-30", Lua<string>("calls.OnMonsterUpdateHp"));
            Assert.Equal("101 1.5 2.5 true false", Lua<string>("calls.OnMonsterDead"));
            Assert.Equal("3001", Lua<string>("calls.OnRuneCasted"));
            // The wrapper joins the Vector3's x, y and z, which arrive as floats and so print as
            // 1.0, 2.0 and 3.0.
            Assert.Equal("5 3 1.0,2.0,3.0", Lua<string>("calls.OnBuffEnable"));
            Assert.Equal("40", Lua<string>("calls.AddTotalHp"));
            // Counts the keys in calls. 22 distinct calls were made, so each handler recorded
            // exactly once under its own name. A non-long result maps to 0 and fails.
            Assert.Equal(22, XLuaManager.Instance.GetLuaEnv().DoString("local n = 0 for _ in pairs(calls) do n = n + 1 end return n")[0] is long n ? (int)n : 0);
        }

        [Fact]
        public void AMissingLuaFunctionSurfacesAsTheBridgesException()
        {
            // Clearing the field leaves the proxy without a Lua function to call.
            DoLua("CSharpProxy.BattleProxy.OnAddSword = nil");
            var proxy = LuaInterfaceHelper.GetBattleProxy();

            var ex = Assert.Throws<LuaException>(() => proxy.OnAddSword());
            Assert.Contains("no such function OnAddSword", ex.Message);
        }
    }
}
