// Stands in for XLua.Utils: only CopyTo, a member this project added to its xLua copy
// (Array.Copy semantics). Leaves out the rest of xLua's Utils.
using System;

namespace XLua
{
    public static partial class Utils
    {
        public static void CopyTo(byte[] src, int srcIndex, byte[] dst, int dstIndex, int count)
        {
            Array.Copy(src, srcIndex, dst, dstIndex, count);
        }
    }
}
