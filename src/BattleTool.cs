using UnityEngine;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class BattleTool : MonoBehaviour {

    public int x;
    public int y;
    void Start () {
    }
	
    // Update is called once per frame
    void Update () {
		
    }
}
