/*
 * Reports the start and end of a camera move to Lua and shifts the camera along z from animation
 * events. BeginMove and EndMove run a Lua string that broadcasts ON_CAMERA_BEGIN or ON_CAMERA_END
 * through LogicManager, and they fetch the Lua environment again if Start has not set it.
 */
using UnityEngine;
using XLua;

public class CamerContor : MonoBehaviour {

    private Animator animator;
    private LuaEnv luaenv;
    // Use this for initialization
    void Start () {
        luaenv = MonoSingleton<XLuaManager>.Instance.GetLuaEnv();
        animator = gameObject.GetComponent<Animator>();
    }
	
	// Update is called once per frame
	void Update () {
		
    }

    public void BeginMove()
    {
        print("BeginMove");
        var luaStr = string.Format("LogicManager:GetInstance():Broadcast(LogicMessageNames.ON_CAMERA_BEGIN)");
        if (luaenv == null) luaenv = MonoSingleton<XLuaManager>.Instance.GetLuaEnv();
        if (luaenv != null) luaenv.DoString(luaStr);
    }

    public void EndMove()
    {
        print("EndMove");
        var luaStr = string.Format("LogicManager:GetInstance():Broadcast(LogicMessageNames.ON_CAMERA_END)");
        if (luaenv == null) luaenv = MonoSingleton<XLuaManager>.Instance.GetLuaEnv();
        if (luaenv != null) luaenv.DoString(luaStr);
    }

    public void flyChange(AnimationEvent aniEvent)
    {
        // Subtracts the event's floatParameter from z, so z 10 with a parameter of 2 becomes 8; a
        // negative parameter moves the camera the other way.
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - aniEvent.floatParameter);
    }
}
