using System.Net;
using System.Net.Sockets;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace Daldevel.RemoteDesktopManager.Managers.Tests;

public class ProxyTests
{
    private static readonly Uri Portal = new("http://portal.example/");

    private static readonly string[] ProxyVariables =
    {
        "http_proxy", "HTTP_PROXY", "https_proxy", "HTTPS_PROXY", "all_proxy", "ALL_PROXY", "no_proxy", "NO_PROXY", "GATEWAY_INTERFACE", "XDG_CURRENT_DESKTOP",
    };

    public ProxyTests()
    {
        Sessions.Open();
        foreach (string name in ProxyVariables)
        {
            Environment.SetEnvironmentVariable(name, null);
        }
    }

    [Fact]
    public void GlobalProxyCarriesHttpClientRequestsToTheCustomProxy()
    {
        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        OptionManager.Options.DefaultProxy = new ProxySettings { ProxySettingType = ProxySettingType.Custom, Address = "127.0.0.1", Port = ((IPEndPoint)proxy.LocalEndpoint).Port };
        ProxyManager.ApplyProxyGlobaly();
        Assert.Same(HttpClient.DefaultProxy, WebRequest.DefaultWebProxy);

        Task<string> requestLine = Task.Run(async () =>
        {
            using TcpClient client = await proxy.AcceptTcpClientAsync();
            NetworkStream stream = client.GetStream();
            string line = await new StreamReader(stream).ReadLineAsync();
            await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok"));
            return line;
        });
        using (var http = new HttpClient())
        {
            Assert.Equal("ok", http.GetStringAsync(Portal).Result);
        }

        Assert.Equal("GET http://portal.example/ HTTP/1.1", requestLine.Result);

        OptionManager.Options.DefaultProxy.ProxySettingType = ProxySettingType.NoProxy;
        ProxyManager.ApplyProxyGlobaly();
        Assert.Null(HttpClient.DefaultProxy.GetProxy(Portal));
        Assert.True(WebRequest.DefaultWebProxy.IsBypassed(Portal));

        Environment.SetEnvironmentVariable("http_proxy", "127.0.0.1:3128");
        OptionManager.Options.DefaultProxy.ProxySettingType = ProxySettingType.Default;
        ProxyManager.ApplyProxyGlobaly();
        Assert.Equal(new Uri("http://127.0.0.1:3128/"), HttpClient.DefaultProxy.GetProxy(Portal));
    }

    [Fact]
    public void RequestsAndHandlersTakeTheChosenProxyAndDefaultCredentialsFlag()
    {
        Environment.SetEnvironmentVariable("http_proxy", "127.0.0.1:3128");
#pragma warning disable SYSLIB0014
        WebRequest request = WebRequest.Create(Portal);
#pragma warning restore SYSLIB0014
        ProxyManager.ApplyProxy(request);
        Assert.True(request.UseDefaultCredentials);
        Assert.Equal(new Uri("http://127.0.0.1:3128/"), request.Proxy.GetProxy(Portal));

        var custom = new ProxySettings { ProxySettingType = ProxySettingType.Custom, Address = "127.0.0.1", Port = 8080 };
        var handler = new HttpClientHandler();
        ProxyManager.ApplyProxy(handler, custom);
        Assert.False(handler.UseDefaultCredentials);
        Assert.Equal(new Uri("http://127.0.0.1:8080/"), handler.Proxy.GetProxy(Portal));

        OptionManager.Options.DefaultProxy.ProxySettingType = ProxySettingType.NoProxy;
        using HttpClientHandler created = ProxyManager.CreateProxyHttpClientHandler();
        Assert.True(created.UseDefaultCredentials);
        Assert.True(created.Proxy.IsBypassed(Portal));
    }

    [Fact]
    public void CustomProxyJoinsThePortSplitsTheBypassListAndCarriesCredentials()
    {
        var settings = new ProxySettings
        {
            ProxySettingType = ProxySettingType.Custom, Address = "127.0.0.1", Port = 8080, BypassList = @"intranet\.example;;build\.example;", BypassOnLocal = true,
            UseSpecificCredential = true, Domain = "CORP", UserName = "jo", Password = "pw",
        };

        var proxy = (WebProxy)ProxyManager.GetCustomWebProxy(settings);
        Assert.Equal(new Uri("http://127.0.0.1:8080/"), proxy.Address);
        Assert.Equal(new[] { @"intranet\.example", @"build\.example" }, proxy.BypassList);
        Assert.True(proxy.IsBypassed(new Uri("http://build.example/")));
        Assert.True(proxy.IsBypassed(new Uri("http://intranet/")));
        Assert.False(proxy.IsBypassed(Portal));
        var credential = (NetworkCredential)proxy.Credentials;
        Assert.Equal(("CORP", "jo", "pw"), (credential.Domain, credential.UserName, credential.Password));

        settings.Address = "127.0.0.1:9090";
        settings.BypassList = null;
        settings.UseSpecificCredential = false;
        Assert.Equal(new Uri("http://127.0.0.1:9090/"), ((WebProxy)ProxyManager.GetCustomWebProxy(settings)).Address);
        Assert.Same(CredentialCache.DefaultNetworkCredentials, ProxyManager.GetCustomWebProxy(settings).Credentials);

        settings.ProxyCredentialSettingType = ProxyCredentialSettingType.NoAuthentication;
        Assert.Null(ProxyManager.GetCustomWebProxy(settings).Credentials);

        settings.ProxySettingType = ProxySettingType.NoProxy;
        Assert.True(ProxyManager.GetCustomWebProxy(settings).IsBypassed(Portal));
    }

    [Fact]
    public void EnvironmentProxyReadsTheVariablesBypassListAndUserInfo()
    {
        Environment.SetEnvironmentVariable("http_proxy", @"http://CORP%5Cjo:p%3Aw@127.0.0.1:3128");
        Environment.SetEnvironmentVariable("HTTP_PROXY", "127.0.0.1:1");
        Environment.SetEnvironmentVariable("HTTPS_PROXY", "127.0.0.1:3129/");
        Environment.SetEnvironmentVariable("no_proxy", " .corp.example, build.example,");

        IWebProxy proxy = ProxyManager.GetSystemProxy();
        Uri httpProxy = proxy.GetProxy(Portal);
        Assert.Equal(new Uri("http://127.0.0.1:3128/"), httpProxy);
        Assert.Equal(httpProxy, proxy.GetProxy(new Uri("ws://portal.example/")));
        Assert.Equal(new Uri("http://127.0.0.1:3129/"), proxy.GetProxy(new Uri("https://portal.example/")));
        Assert.Equal(new Uri("http://127.0.0.1:3129/"), proxy.GetProxy(new Uri("ftp://portal.example/")));

        Assert.True(proxy.IsBypassed(new Uri("http://corp.example/")));
        Assert.True(proxy.IsBypassed(new Uri("http://a.corp.example/")));
        Assert.True(proxy.IsBypassed(new Uri("http://BUILD.example/")));
        Assert.False(proxy.IsBypassed(new Uri("http://a.build.example/")));
        Assert.False(proxy.IsBypassed(Portal));

        NetworkCredential credential = proxy.Credentials.GetCredential(httpProxy, "Basic");
        Assert.Equal(("CORP", "jo", "p:w"), (credential.Domain, credential.UserName, credential.Password));
        Assert.Null(proxy.Credentials.GetCredential(Portal, "Basic"));

        foreach (string name in new[] { "http_proxy", "HTTPS_PROXY" })
        {
            Environment.SetEnvironmentVariable(name, null);
        }

        Environment.SetEnvironmentVariable("all_proxy", "127.0.0.1:3130");
        Assert.Equal(new Uri("http://127.0.0.1:3130/"), ProxyManager.GetSystemProxy().GetProxy(new Uri("https://portal.example/")));
        Assert.Equal(new Uri("http://127.0.0.1:1/"), ProxyManager.GetSystemProxy().GetProxy(Portal));
    }

    [Fact]
    public void GnomeProxyFollowsTheGSettingsSchema()
    {
        Environment.SetEnvironmentVariable("XDG_CURRENT_DESKTOP", "ubuntu:GNOME");
        Gui.Run(() => true);
        var settings = new GLib.Settings("org.gnome.system.proxy");
        GLib.Settings http = settings.GetChild("http");
        settings.SetString("mode", "manual");
        http.SetString("host", "127.0.0.1");
        http.SetInt("port", 3128);
        settings.GetChild("https").SetString("host", "127.0.0.1");
        settings.GetChild("https").SetInt("port", 3129);
        settings.SetStrv("ignore-hosts", new[] { "localhost", ".corp.example" });

        IWebProxy proxy = ProxyManager.GetSystemProxy();
        Assert.Equal(new Uri("http://127.0.0.1:3128/"), proxy.GetProxy(Portal));
        Assert.Equal(new Uri("http://127.0.0.1:3129/"), proxy.GetProxy(new Uri("https://portal.example/")));
        Assert.True(proxy.IsBypassed(new Uri("http://a.corp.example/")));
        Assert.False(proxy.IsBypassed(Portal));

        http.SetString("host", "localhost");
        Assert.True(SpinWait.SpinUntil(() => proxy.GetProxy(Portal) == new Uri("http://localhost:3128/"), 5000));

        settings.SetString("mode", "none");
        Assert.Null(proxy.GetProxy(Portal));
        Assert.Same(HttpClient.DefaultProxy, ProxyManager.GetSystemProxy());
        settings.SetString("mode", "auto");
        Assert.Same(HttpClient.DefaultProxy, ProxyManager.GetSystemProxy());
        settings.Reset("mode");
        http.Reset("host");
    }
}
