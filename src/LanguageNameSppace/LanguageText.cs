using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;
#endif
using XLua;
using TMPro;

namespace LanguageNameSppace
{
    // 让在Editor Mode亦可运行此脚本，以便于Tmp预览多语言
    [ExecuteInEditMode]
    public class LanguageText : MonoBehaviour
    {
        public bool IsStatic = true;
        public int Id;
        private string text;

        private TextMeshProUGUI meshProUIText;
        private Text uiText;
        public const string CNFontPath = "UI/Fonts/MultiLanguage/CN/Normal.asset";
        public const string ENFontPath = "UI/Fonts/MultiLanguage/EN/Normal.asset";
        public const string luaScriptsFolder = "LuaScripts";

        public static SystemLanguage nowLanguge = SystemLanguage.Chinese;

        private SystemLanguage nowSetLanguage;
        private LuaEnv luaenv;

        void Start()
        {
            meshProUIText = this.gameObject.GetComponent<TextMeshProUGUI>();
            uiText = this.gameObject.GetComponent<Text>();
            LoadFontAsset();
            if (Application.isPlaying)
            {
                luaenv = XLuaManager.Instance.GetLuaEnv();
            }
            else
            {
                luaenv = new LuaEnv();
                // 把包裹格式的LuaEnv初始化设置拷过来，然后去掉一些文件读取路径的变量
                luaenv.AddLoader(CustomLoader);
                luaenv.DoString(@"
                SystemLanguage = 'Chinese'
                require 'Framework.Common.BaseClass'
                require 'Framework.Common.DataClass'
                require 'Framework.Common.ConstClass'
                Config = require 'Global.Config'
                LangUtil = require 'Config.LangUtil'

                ");
            }

            if (IsStatic)
                updateText();
        }

        void Update()
        {
            if (Application.isEditor)
            {
                if (IsStatic && luaenv != null && nowSetLanguage != nowLanguge)
                {
                    LoadFontAsset();
                    string luaCode = string.Format("SystemLanguage = '{0}'", nowLanguge.ToString());
                    luaenv.DoString(luaCode);
                    nowSetLanguage = nowLanguge;
                    if (!Application.isPlaying)
                    {
                        updateText();
                    }
                }
            }
        }

        void updateText()
        {
            if (luaenv != null)
            {
                // 调用lua代码给text赋值
                string luaCode = string.Format("text = LangUtil.GetLanguageString({0})", Id);
                luaenv.DoString(luaCode);
                luaenv.Global.Get("text", out text);

                if (uiText != null)
                {
                    uiText.text = text;
                }
                if (meshProUIText != null)
                {
                    meshProUIText.text = text;
                }
            }
        }

        public static byte[] CustomLoader(ref string filepath)
        {
            string scriptPath = string.Empty;
            filepath = filepath.Replace(".", "/") + ".lua";
            scriptPath = Path.Combine(Application.dataPath, luaScriptsFolder);
            scriptPath = Path.Combine(scriptPath, filepath);
            Logger.Log("Load lua script : " + scriptPath);
            return GameUtility.SafeReadAllBytes(scriptPath);
        }

        // PC端调试用。需要把多语言字体资源切回中文，以便转表，或者需要把字体切到英文预览多语言效果
        private void LoadFontAsset()
        {
#if UNITY_EDITOR
            TMP_FontAsset tmpFont = null;
            Font unityFont = null;
            if (nowLanguge == SystemLanguage.Chinese)
            {
                tmpFont = AssetDatabase.LoadAssetAtPath<TMP_FontAsset>("Assets/RuntimeResources/" + CNFontPath);
                unityFont = AssetDatabase.LoadAssetAtPath<Font>(PathHelper.prefabPath + @"/UI/Fonts/MultiLanguage/CN/NewFont.ttf");
            }
            else if (nowLanguge == SystemLanguage.English)
            {
                tmpFont = AssetDatabase.LoadAssetAtPath<TMP_FontAsset>("Assets/RuntimeResources/" + ENFontPath);
                unityFont = AssetDatabase.LoadAssetAtPath<Font>(PathHelper.prefabPath + @"/UI/Fonts/MultiLanguage/EN/NewFont.ttf");
            }
            if (meshProUIText != null)
            {
                meshProUIText.font = tmpFont;
            }
            if (uiText != null)
            {
                uiText.font = unityFont;
            }
#endif
        }
    }
}
