using XLua;

namespace ImmortalSword.Battle.Player
{
    // Functions of CSharpProxy.DataProxy read by SwordFactory; out parameters are Lua's extra
    // return values.
    [CSharpCallLua]
    public delegate void GetPlayerInfo(out string basicModel, out int unused, out int basicSwordDamage);

    // index is 1-based.
    [CSharpCallLua]
    public delegate void GetSwordInfo(int index, out int swordId, out string prefabPath, out int damage);

    [CSharpCallLua]
    public delegate void GetSwordSkill(out uint skillId, out int swordIndex, out int unused);

    [CSharpCallLua]
    public delegate int GetRealmDamage();
}
