/*
 * Checks both directions of the Lua bridge. LanguageText components fill a TextMeshPro label and a
 * legacy Text label from the Lua language table once Start has run. Lua writes typed private
 * fields of a C# object through the Reflect helpers. Each test builds its objects, then runs one
 * frame or one Lua chunk before comparing.
 */
using LanguageNameSppace;
using Tests.XLua;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.UI
{
    // Components and APIs that reach into the Lua layer, or that Lua calls.
    public class LuaApiTests : LuaWorld
    {
        [Fact]
        public void LanguageTextTakesItsTextFromLangUtilOnStart()
        {
            var label = new GameObject("Label");
            var tmp = label.AddComponent<TextMeshProUGUI>();
            var text = label.AddComponent<UnityEngine.UI.Text>();
            label.AddComponent<LanguageText>().Id = 1003;
            // Before the first frame the label has no text, because the fill happens in Start and
            // the next frame runs it.
            Assert.Null(tmp.text);

            Host.Frame();

            // Both label kinds on the same object receive the same string for id 1003.
            Assert.Equal("确定", tmp.text);
            Assert.Equal("确定", text.text);
        }

        [Fact]
        public void OnlyAStaticLanguageTextIsFilledAndAnUnknownIdGivesEmpty()
        {
            var dynamic = new GameObject("Dynamic").AddComponent<TextMeshProUGUI>();
            var language = dynamic.gameObject.AddComponent<LanguageText>();
            language.Id = 1003;
            // A non-static LanguageText is skipped by the fill, so its label is still null after
            // the frame.
            language.IsStatic = false;
            var unknown = new GameObject("Unknown").AddComponent<TextMeshProUGUI>();
            unknown.gameObject.AddComponent<LanguageText>().Id = 999;

            Host.Frame();

            Assert.Null(dynamic.text);
            // Id 999 has no row, and it yields an empty string rather than null.
            Assert.Equal("", unknown.text);
        }

        public class Holder
        {
            private int _count;
            private short _level;
            private float _speed;
            private double _rate;
            public int Visible;

            /// <summary>
            /// ToString joins the four private fields, so one assertion checks every setter's
            /// effect.
            /// </summary>
            public override string ToString() => $"{_count} {_level} {_speed} {_rate}";
        }

        [Fact]
        public void LuaSetsPrivateFieldsThroughReflect()
        {
            var holder = new Holder();
            XLuaManager.Instance.GetLuaEnv().Global.Set("Target", holder);
            // The chunk looks up each private field by name and writes it with the setter matching
            // its C# type. It returns the count read back, plus lookups of a public field and of a
            // missing one.
            var result = XLuaManager.Instance.GetLuaEnv().DoString(@"
                local R, ty = CS.ImmortalSword.LuaApi.Reflect, Target:GetType()
                local count = R.GetPrivateField(ty, '_count')
                R.SetInt32Field(Target, count, 7)
                R.SetInt16Field(Target, R.GetPrivateField(ty, '_level'), 3)
                R.SetFloatField(Target, R.GetPrivateField(ty, '_speed'), 2.5)
                R.SetDoubleField(Target, R.GetPrivateField(ty, '_rate'), 0.25)
                return count:GetValue(Target), R.GetPrivateField(ty, 'Visible'), R.GetPrivateField(ty, '_none')");

            Assert.Equal("7 3 2.5 0.25", holder.ToString());
            // A Lua number can come back as long or double, so it is converted before comparing.
            Assert.Equal(7L, System.Convert.ToInt64(result[0]));
            // Only non-public instance fields are found.
            Assert.Null(result[1]);
            Assert.Null(result[2]);
        }
    }
}
