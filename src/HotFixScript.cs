/*
 * Runs a separate Lua environment whose scripts are read from a PlayerGamePackage folder under
 * persistent data. It runs main on Start and mainDispose when disabled, and it frees the
 * environment on destroy.
 */
using System.IO;
using System.Text;
using UnityEngine;
using XLua;

public class HotFixScript : MonoBehaviour
{
    private LuaEnv luaEnv;
    // Use this for initialization
    void Start()
    {
        luaEnv = new LuaEnv();
        luaEnv.AddLoader(MyLoder);  //用自定义的方式返回lua文件
        luaEnv.DoString("require 'main'");     

    }

    //按照XLua支持的方式，返回指定的lua脚本
    private byte[] MyLoder(ref string filePath)//注意有ref  
    {
        // For example, require 'main' maps to PlayerGamePackage/main.lua.txt; returning null lets
        // xLua try its other loaders.
        string path = Path.Combine(Application.persistentDataPath, "PlayerGamePackage", filePath + ".lua.txt");

        if (File.Exists(path))
        {
            return Encoding.UTF8.GetBytes(File.ReadAllText(path));
        }
        return null;
    }

    private void OnDisable()
    {
        luaEnv.DoString("require 'mainDispose'");     
    }

    private void OnDestroy()
    {
        luaEnv.Dispose();
    }
}
