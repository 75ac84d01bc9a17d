/* 在CSDN论坛看到，当你到iOS审核时，你会发现其审核人員根本不給你任哬反馈信息.
 * 只会在苹果測试客户端里给你一个   “您的应用程序没有足够的IPV6特性支持，请创建此应用程序在将它提交到应用程序商店之前”   的信息。
 * 快速解决办法：链接建立后采用通用方法，自动获取服务器IP地址类型，支持IPV6，故解决。
 */
using System.Net;
using System.Net.Sockets;

public class IPv6SupportMidleware
{
    /// <summary>
    /// 链接建立后采用通用方法，支持IPV6自动获取服务器IP地址类型
    /// </summary>
    /// <param name="serverIp"></param>
    /// <param name="serverPorts"></param>
    /// <param name="mIPType"></param>
    public static void getIPType(string serverIp, string serverPorts, out AddressFamily mIPType)
    {
        // IPv4 unless the resolved address is IPv6. A literal IPv6 address resolves to itself.
        mIPType = AddressFamily.InterNetwork;
        // Only the first resolved address decides the family. An empty result throws, and a failed
        // lookup throws too.
        if (Dns.GetHostAddresses(serverIp)[0].AddressFamily == AddressFamily.InterNetworkV6)
        {
            mIPType = AddressFamily.InterNetworkV6;
        }
    }
}
