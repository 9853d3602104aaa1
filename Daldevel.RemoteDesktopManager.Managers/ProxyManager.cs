/*
 * Chooses the proxy for outgoing HTTP traffic from a ProxySettings value, usually
 * OptionManager.Options.DefaultProxy, and applies it process-wide or to a single WebRequest or
 * HttpClientHandler. Default mode asks HttpSystemProxy.TryCreate, which reads the proxy
 * environment variables and, when none are set on a GNOME desktop, the GNOME proxy settings; it
 * falls back to HttpClient.DefaultProxy. NoProxy mode uses one shared HttpNoProxy that sends
 * everything direct. Custom mode builds a WebProxy from address, port, bypass list and
 * credentials. Per-request methods log and swallow exceptions, whereas ApplyProxyGlobaly lets them
 * propagate.
 */
using System;
using System.Net;
using System.Net.Http;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using Daldevel.Utils.Linux;
using GLib;
using ProxySettings = Daldevel.RemoteDesktopManager.Business.ProxySettings;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ProxyManager
    {
        /// <summary>
        /// One shared instance serves every NoProxy case. Its GetProxy returns null and IsBypassed
        /// returns true, so requests go direct.
        /// </summary>
        private static HttpNoProxy NoProxy = new HttpNoProxy();

        /// <summary>
        /// Sets both WebRequest.DefaultWebProxy and HttpClient.DefaultProxy so both HTTP stacks
        /// agree. It has no try/catch, and it leaves credential flags alone.
        /// </summary>
        public static void ApplyProxyGlobaly()
        {
            switch (OptionManager.Options.DefaultProxy.ProxySettingType)
            {
                case ProxySettingType.Default:
                    // When no system proxy can be built, this returns HttpClient.DefaultProxy
                    // itself, so the assignment below keeps the current default.
                    IWebProxy defaultWebProxy = GetDefaultWebProxy();
                    WebRequest.DefaultWebProxy = defaultWebProxy;
                    HttpClient.DefaultProxy = defaultWebProxy;
                    break;
                case ProxySettingType.NoProxy:
                {
                    HttpClient.DefaultProxy = NoProxy;
                    WebRequest.DefaultWebProxy = NoProxy;
                    break;
                }
                case ProxySettingType.Custom:
                {
                    IWebProxy customWebProxy = GetCustomWebProxy();
                    WebRequest.DefaultWebProxy = customWebProxy;
                    HttpClient.DefaultProxy = customWebProxy;
                    break;
                }
            }
        }

        /// <summary>
        /// Always reads the global options. Default and NoProxy also switch on default credentials;
        /// Custom relies on the credentials set on the WebProxy itself.
        /// </summary>
        public static void ApplyProxy(WebRequest request)
        {
            if (request == null) return;

            try
            {
                switch (OptionManager.Options.DefaultProxy.ProxySettingType)
                {
                    case ProxySettingType.Default:
                    {
                        request.Proxy = GetDefaultWebProxy();
                        request.UseDefaultCredentials = true;
                    }
                        break;
                    case ProxySettingType.NoProxy:
                    {
                        request.Proxy = NoProxy;
                        request.UseDefaultCredentials = true;
                    }
                        break;
                    case ProxySettingType.Custom:
                        request.Proxy = GetCustomWebProxy();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }
        }
        
        /// <summary>
        /// Explicit settings pick the case and feed the Custom proxy. Default mode still uses the
        /// system proxy, whose credentials come from the global options.
        /// </summary>
        public static void ApplyProxy(HttpClientHandler client, ProxySettings? proxySettings = null)
        {
            if (client == null) return;

            try
            {
                proxySettings ??= OptionManager.Options.DefaultProxy;

                switch (proxySettings.ProxySettingType)
                {
                    case ProxySettingType.Default:
                    {
                        client.Proxy = GetDefaultWebProxy();
                        client.UseDefaultCredentials = true;
                    }
                        break;
                    case ProxySettingType.NoProxy:
                    {
                        client.Proxy = NoProxy;
                        client.UseDefaultCredentials = true;
                    }
                        break;
                    case ProxySettingType.Custom:
                        client.Proxy = GetCustomWebProxy(proxySettings);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }
        }

        /// <summary>
        /// Returns the handler even when configuring it throws, with whatever proxy state was set
        /// before the failure.
        /// </summary>
        public static HttpClientHandler CreateProxyHttpClientHandler()
        {
            var client = new HttpClientHandler();

            try
            {
                switch (OptionManager.Options.DefaultProxy.ProxySettingType)
                {
                    case ProxySettingType.Default:
                    {
                        client.Proxy = GetDefaultWebProxy();
                        client.UseDefaultCredentials = true;
                    }
                        break;
                    case ProxySettingType.NoProxy:
                    {
                        client.Proxy = NoProxy;
                        client.UseDefaultCredentials = true;
                    }
                        break;
                    case ProxySettingType.Custom:
                        client.Proxy = GetCustomWebProxy();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }

            return client;
        }

        /// <summary>
        /// Builds a WebProxy for any setting type except NoProxy, including Default, so callers
        /// decide when to call it.
        /// </summary>
        public static IWebProxy GetCustomWebProxy(ProxySettings? proxySettings = null)
        {
            
            proxySettings ??=  OptionManager.Options.DefaultProxy; 
            
            if (proxySettings.ProxySettingType == ProxySettingType.NoProxy)
            {
                return NoProxy;
            }
            
            // Address and port are combined into one proxy address before WebProxy is built.
            string address = BusinessHelper.AddPortToHost(proxySettings.Address, proxySettings.Port);

            IWebProxy webProxy;

            if (!String.IsNullOrEmpty(proxySettings.BypassList))
            {
                // The custom list is split on ';' and drops empty entries, e.g. "a;;b" gives two
                // names, as an empty name would bypass every host. The environment and GNOME lists
                // use ',' instead.
                string[] bypassNames = proxySettings.BypassList.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                webProxy = new WebProxy(address, proxySettings.BypassOnLocal, bypassNames);
            }
            else
            {
                webProxy = new WebProxy(address, proxySettings.BypassOnLocal);
            }

            // Credentials may be null here when the settings ask for no authentication.
            webProxy.Credentials = GetProxyNetworkCredential(proxySettings);

            return webProxy;
        }

        public static IWebProxy GetDefaultWebProxy()
        {
            return GetSystemProxy();
        }

        /// <summary>
        /// TryCreate returns false only when no proxy environment variable is set and the desktop
        /// lookup (GNOME or KDE) gives nothing. On other desktops it succeeds even with no proxies,
        /// giving an HttpSystemProxy that bypasses every host.
        /// </summary>
        public static IWebProxy GetSystemProxy()
        {
            if (!HttpSystemProxy.TryCreate(out IWebProxy proxy))
            {
                return HttpClient.DefaultProxy;
            }

            return proxy;
        }

        public static IWebProxy GetWebProxy()
        {
            switch (OptionManager.Options.DefaultProxy.ProxySettingType)
            {
                case ProxySettingType.Default:
                    return GetDefaultWebProxy();

                case ProxySettingType.Custom:
                    return GetCustomWebProxy();

                case ProxySettingType.NoProxy:
                    return NoProxy;
            }

            // Reached only for a setting type not listed above.
            return null;
        }

        
        /// <summary>
        /// The UseSpecificCredential flag or the SpecificCredential type gives the configured
        /// domain, user and password. NoAuthentication gives null. Any other type gives the
        /// process's default network credentials.
        /// </summary>
        private static NetworkCredential GetProxyNetworkCredential(ProxySettings? proxySettings = null)
        {
            
            proxySettings ??= OptionManager.Options.DefaultProxy; 
            
            NetworkCredential credentials;

            if (proxySettings.UseSpecificCredential || proxySettings.ProxyCredentialSettingType == ProxyCredentialSettingType.SpecificCredential)
            {
                credentials = new NetworkCredential();

                credentials.Domain = proxySettings.Domain;
                credentials.UserName = proxySettings.UserName;
                credentials.Password = proxySettings.Password;
            }
            else if (proxySettings.ProxyCredentialSettingType == ProxyCredentialSettingType.NoAuthentication)
            {
                return null;
            }
            else
            {
                credentials = CredentialCache.DefaultNetworkCredentials;
            }

            return credentials;
        }
        
        private class HttpNoProxy : IWebProxy
        {
            public ICredentials Credentials { get; set; }

            public Uri GetProxy(Uri destination)
            {
                return null;
            }

            public bool IsBypassed(Uri host)
            {
                return true;
            }
        }
        
        /// <summary>
        /// Keeps its URIs current by handling Changed on the http and https child settings. Mode is
        /// read live on each GetProxy, so switching GNOME to "none" takes effect without
        /// rebuilding.
        /// </summary>
        protected class GnomeSystemProxy : HttpSystemProxy
        {
            private readonly Settings proxySettings = new Settings("org.gnome.system.proxy");

            public GnomeSystemProxy(Uri httpProxy, Uri httpsProxy, string bypassList)
                : base(httpProxy, httpsProxy, bypassList)
            {
                Settings httpProxySettings = proxySettings.GetChild("http");
                Settings httpsProxySettings = proxySettings.GetChild("https");

                // Each handler rewrites the base class field in place through ref, so later
                // GetProxy calls see the new host and port.
                httpProxySettings.Changed += (o, args) => UpdateProxySettings(httpProxySettings, ref httpProxyUri);
                httpsProxySettings.Changed += (o, args) => UpdateProxySettings(httpsProxySettings, ref httpsProxyUri);
            }
            
            private string Mode => proxySettings.GetString("mode");
            
            public override Uri GetProxy(Uri destination)
            {
                // If the gnome setting is set to none, we need to return null.
                if (Mode == "none")
                {   
                    // A null proxy also makes IsBypassed true for every host.
                    return null;
                }

                return base.GetProxy(destination);
            }

            private void UpdateProxySettings(Settings settings, ref Uri proxyUri)
            {
                string host = settings.GetString("host");
                int port = settings.GetInt("port");
                proxyUri = GetUriFromString($"http://{host}:{port}");
            }
        }
        
        /// <summary>
        /// Sends http and ws traffic to one proxy and every other scheme to the second. It matches
        /// hosts against a comma-separated bypass list, and it picks credentials from the global
        /// option's credential type.
        /// </summary>
        protected class HttpSystemProxy : IWebProxy
        {
            protected Uri httpProxyUri;
            protected Uri httpsProxyUri;

            private readonly string[] bypass;

            protected HttpSystemProxy(Uri httpProxy, Uri httpsProxy, string bypassList)
            {
                httpProxyUri = httpProxy;
                httpsProxyUri = httpsProxy;

                Credentials = null;

                // Default mode takes credentials from user info embedded in the proxy URIs.
                // SpecificCredential uses the configured account. Any other type leaves
                // Credentials null.
                switch (OptionManager.Options.DefaultProxy.ProxyCredentialSettingType)
                {
                    case ProxyCredentialSettingType.Default:
                        Credentials = HttpEnvironmentProxyCredentials.TryCreate(httpProxy, httpsProxy);
                        break;

                    case ProxyCredentialSettingType.SpecificCredential:
                    {
                        var credential = new NetworkCredential();
                        credential.Domain = OptionManager.Options.DefaultProxy.Domain;
                        credential.UserName = OptionManager.Options.DefaultProxy.UserName;
                        credential.Password = OptionManager.Options.DefaultProxy.Password;
                        Credentials = credential;
                        break;
                    }
                }

                // A null list leaves bypass null, so nothing matches. Example: " .corp.lan, db01 "
                // gives ".corp.lan" and "db01".
                bypass = bypassList?.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            }
            public ICredentials Credentials { get; set; }

            public virtual Uri GetProxy(Uri destination)
            {
                // Note that this will allow "wss://" as well
                return IsUnsecured(destination.Scheme) ? httpProxyUri : httpsProxyUri;
            }

            public bool IsBypassed(Uri host)
            {
                // A host is bypassed when its scheme has no proxy or the host is in the bypass
                // list.
                return GetProxy(host) == null || IsMatchInBypassList(host);
            }

            private bool IsMatchInBypassList(Uri input)
            {
                if (bypass != null)
                {
                    foreach (string b in bypass)
                    {
                        // Empty entries were removed at split time, so b[0] always exists.
                        if (b[0] == '.')
                        {
                            // A leading-dot entry matches the bare domain through the length check
                            // and the compare from index 1, and any subdomain through EndsWith.
                            // Example: ".corp.lan" matches "corp.lan" and "a.corp.lan". Other
                            // entries need an exact, case-insensitive host match.
                            if ((((b.Length - 1) == input.Host.Length) &&
                                 (string.Compare(b, 1, input.Host, 0, input.Host.Length, StringComparison.OrdinalIgnoreCase) == 0)) ||
                                (input.Host.EndsWith(b, StringComparison.OrdinalIgnoreCase)))
                            {
                                return true;
                            }
                        }
                        else if (string.Equals(b, input.Host, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Lower-case variable names are tried before upper-case ones. Desktop settings are
            /// consulted only when no variable gives a proxy.
            /// </summary>
            public static bool TryCreate(out IWebProxy proxy)
            {
                Uri httpProxy = GetUriFromString(Environment.GetEnvironmentVariable("http_proxy"));

                // The CGI specification, RFC 3875 section 4.1.18, specifies that the environment variable which would otherwise be
                // named HTTP_PROXY is instead named PROXY for CGI applications, in order to avoid conflicts with the use of
                // proxy by the underlying CGI implementation.
                if (httpProxy == null && Environment.GetEnvironmentVariable("GATEWAY_INTERFACE") == null)
                    httpProxy = GetUriFromString(Environment.GetEnvironmentVariable("HTTP_PROXY"));

                Uri httpsProxy = GetUriFromString(Environment.GetEnvironmentVariable("https_proxy")) ??
                   GetUriFromString(Environment.GetEnvironmentVariable("HTTPS_PROXY"));

                // all_proxy fills only whichever of the two proxies is still missing.
                if (httpProxy == null || httpsProxy == null)
                {
                    Uri allProxy = GetUriFromString(Environment.GetEnvironmentVariable("all_proxy")) ??
                                   GetUriFromString(Environment.GetEnvironmentVariable("ALL_PROXY"));

                    if (httpProxy ==null)      httpProxy = allProxy;
                    if (httpsProxy == null)    httpsProxy = allProxy;
                }

                if (httpProxy == null && httpsProxy == null)
                {
                    var environment = Services.SystemHelper.DesktopEnvironment.ToLower();

                    // GNOME and KDE results are returned as they are, so a failed lookup there
                    // makes GetSystemProxy fall back to HttpClient.DefaultProxy.
                    if (environment.Contains("gnome"))
                    {
                        return TryCreateFromGSettings(out proxy);
                    }

                    if (environment.Contains("kde"))
                    {
                        return TryCreateFromKDEConfig(out proxy);
                    }
                }

                // no_proxy is read in this path only; the GNOME path uses its own ignore-hosts
                // list.
                string bypassList = Environment.GetEnvironmentVariable("no_proxy") ??
                                    Environment.GetEnvironmentVariable("NO_PROXY");

                proxy = new HttpSystemProxy(httpProxy, httpsProxy, bypassList);

                return true;
            }

            private static bool TryCreateFromKDEConfig(out IWebProxy proxy)
            {
                // Always reports failure.
                proxy = null;
                return false;
            }

            private static bool TryCreateFromGSettings(out IWebProxy proxy)
            {
                proxy = null;

                try
                {
                    Settings proxySettings = new Settings("org.gnome.system.proxy");
                    string mode = proxySettings.GetString("mode");

                    // Auto mode is not handled here, so it is treated like none.
                    if (mode == "none" || mode == "auto")
                    {
                        return false;
                    }
                    else
                    {
                        Settings httpProxy = proxySettings.GetChild("http");

                        string httpHost = httpProxy.GetString("host");
                        int httpPort = httpProxy.GetInt("port");

                        Settings httpsProxy = proxySettings.GetChild("https");

                        string httpsHost = httpsProxy.GetString("host");
                        int httpsPort = httpsProxy.GetInt("port");

                        // The list is joined with commas because that is what the HttpSystemProxy
                        // constructor splits on.
                        string bypassList = string.Join(",", proxySettings.GetStrv("ignore-hosts"));

                        string httpUri = httpHost.IsNullOrEmpty() ? null : $"http://{httpHost}:{httpPort}";
                        string httpsUri = httpsHost.IsNullOrEmpty() ? null : $"http://{httpsHost}:{httpsPort}";

                        // Fails when both hosts are empty, so GetSystemProxy falls back to
                        // HttpClient.DefaultProxy.
                        if (httpUri.IsNullOrEmpty() && httpsUri.IsNullOrEmpty())
                        {
                            return false;
                        }

                        proxy = new GnomeSystemProxy(GetUriFromString(httpUri), GetUriFromString(httpsUri), bypassList);
                    }
                }
                catch
                {
                    // Any failure while reading settings counts as no GNOME proxy.
                    return false;
                }

                return true;
            }

            private static bool IsUnsecured(string scheme)
            {
                return string.Equals(scheme, "http", StringComparison.OrdinalIgnoreCase) ||
                       string.Equals(scheme, "ws", StringComparison.OrdinalIgnoreCase);
            }

            protected static Uri GetUriFromString(string value)
            {
                if (string.IsNullOrEmpty(value))
                {
                    return null;
                }

                // with network proxy we want to default to old behavior, this enables using of the new proxy schema with old code without breaking it
                if (value.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                {
                    value = value.Substring(7);
                }

                string userName = null;
                string password = null;
                ushort port = 80;

                // Means user info was found
                int idx = value.LastIndexOf('@');
                // The last '@' is used, so an unescaped '@' in the password stays in the user
                // info.
                if (idx != -1)
                {
                    string userInfo = value.Substring(0, idx);

                    try
                    {
                        // If unescaping throws, the raw user info is kept.
                        userInfo = Uri.UnescapeDataString(userInfo);
                    }
                    catch
                    {
                    }

                    value = value.Substring(idx + 1);

                    // Only the first ':' separates user from password, so the password may contain
                    // ':'.
                    idx = userInfo.IndexOf(':');
                    if (idx == -1)
                    {
                        userName = userInfo;
                    }
                    else
                    {
                        userName = userInfo.Substring(0, idx);
                        password = userInfo.Substring(idx + 1);
                    }
                }

                string host;

                // IPv6 address does not use :, but uses ] to vs IPv4 address
                int bracketIdx = value.IndexOf(']');
                idx = value.LastIndexOf(':');
                // Example: "[::1]:8080" has its last ':' after ']', so the port is 8080; "[::1]"
                // keeps its whole text as host, with port 80.
                if (idx == -1 || (bracketIdx != -1 && idx < bracketIdx))
                {
                    host = value;
                }
                else
                {
                    host = value.Substring(0, idx);

                    int i;
                    for (i = idx + 1; i < value.Length; ++i)
                    {
                        if (!char.IsDigit(value[i]))
                        {
                            break;
                        }
                    }

                    // An empty or oversized port, such as "host:" or "host:70000", makes the whole
                    // parse return null.
                    if (!ushort.TryParse(value.Substring(idx + 1, i - (idx + 1)), out port))
                    {
                        return null;
                    }
                }

                try
                {
                    UriBuilder uriBuilder = new UriBuilder("http", host, port);
                    // Names are escaped again because UriBuilder expects escaped user info.
                    if (userName != null)
                        uriBuilder.UserName = Uri.EscapeDataString(userName);

                    if (password != null)
                        uriBuilder.Password = Uri.EscapeDataString(password);

                    return uriBuilder.Uri;
                }
                catch
                {
                }

                // Reached when UriBuilder rejects the host or user info.
                return null;
            }
        }

        /// <summary>
        /// Maps each proxy URI to the credential taken from its own user info, so the http and
        /// https proxies can use different accounts. GetCredential returns null for any other URI.
        /// </summary>
        private class HttpEnvironmentProxyCredentials : ICredentials
        {
            private Uri httpProxy;
            private NetworkCredential httpCredential;

            private Uri httpsProxy;
            private NetworkCredential httpsCredential;

            public HttpEnvironmentProxyCredentials(Uri httpProxy, NetworkCredential httpCred, Uri httpsProxy, NetworkCredential httpsCred)
            {
                this.httpProxy = httpProxy;
                httpCredential = httpCred;

                this.httpsProxy = httpsProxy;
                httpsCredential = httpsCred;
            }

            public NetworkCredential GetCredential(Uri uri, string authType)
            {
                if (uri.Equals(httpProxy))
                {
                    return httpCredential;
                }

                if (uri.Equals(httpsProxy))
                {
                    return httpsCredential;
                }

                return null;
            }

            /// <summary>
            /// Returns null when neither URI carries user info, which leaves the proxy's
            /// Credentials null.
            /// </summary>
            public static HttpEnvironmentProxyCredentials TryCreate(Uri httpProxy, Uri httpsProxy)
            {
                NetworkCredential httpCred = null;
                NetworkCredential httpsCred = null;

                if (httpProxy != null)
                {
                    httpCred = GetCredentialsFromString(httpProxy.UserInfo);
                }

                if (httpsProxy != null)
                {
                    httpsCred = GetCredentialsFromString(httpsProxy.UserInfo);
                }

                if (httpCred == null && httpsCred==null)
                    return null;

              return new HttpEnvironmentProxyCredentials(httpProxy, httpCred, httpsProxy, httpsCred);

            }

            private static NetworkCredential GetCredentialsFromString(string value)
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return null;
                }

                // A bare ":" selects the process's default network credentials.
                if (value == ":")
                {
                    return CredentialCache.DefaultNetworkCredentials;
                }

                // If UnescapeDataString() finds a malformed UTF-8 sequence, it ignores that and just copies
                // the bytes directly (up to the malformed sequence).  We don't care that the password might
                // not be right in that case, since we're here already because the userinfo was malformed.
                value = Uri.UnescapeDataString(value);

                // With no ':' the password is the empty string.
                string password = "";

                // username:password, RFC3986 section 3.2.1 strongly recommends against this form
                int idx = value.IndexOf(':');
                if (idx != -1)
                {
                    password = value.Substring(idx + 1);
                    value = value.Substring(0, idx);
                }

                // DOMAIN\username
                string domain = null;
                // Example: "CORP%5Cjo:pw" unescapes to "CORP\jo:pw", giving password "pw", domain
                // "CORP" and user "jo".
                idx = value.IndexOf('\\');
                if (idx != -1)
                {
                    domain = value.Substring(0, idx);
                    value = value.Substring(idx + 1);
                }

                return new NetworkCredential(value, password, domain);
            }
        }

    }
}
