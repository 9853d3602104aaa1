// Opens a session the way a caller of the library does: one entry whose before-connect event runs a
// command line and whose prompt shows a message, its five session events in order, then a custom proxy.
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

var entry = new Connection { Name = "Build server", Host = "127.0.0.1" };
entry.Events.BeforeConnectionEvent = ConnectionEventType.CommandLine;
entry.Events.BeforeConnectionEventInfo.CommandLine = "echo \"Before connect: the command line ran in $PWD\"";
entry.Events.BeforeConnectionEventInfo.WaitForExit = true;
entry.Events.BeforeConnectionMessagePromptMode = EventMessagePromptMode.MessagePopup;
entry.Events.BeforeConnectionPromptMessage = "Authorized use only. Click OK to connect.";

var engine = new ConnectionEngine();
engine.Connections.Add(entry);
EngineCurrencyManager.DataSourceEngine = engine;

Console.WriteLine($"ExecuteOnConnectionInit: {EventManager.ExecuteOnConnectionInit(entry)}");
Console.WriteLine($"ExecuteOnBeforeConnect: {EventManager.ExecuteOnBeforeConnect(entry, null)}");
Console.WriteLine($"ExecuteOnAfterConnect: {EventManager.ExecuteOnAfterConnect(entry, engine)}");
Console.WriteLine($"ExecuteOnBeforeDisconnect: {EventManager.ExecuteOnBeforeDisconnect(entry)}");
Console.WriteLine($"ExecuteOnAfterDisconnect: {EventManager.ExecuteOnAfterDisconnect(entry)}");

OptionManager.Options.DefaultProxy = new ProxySettings { ProxySettingType = ProxySettingType.Custom, Address = "127.0.0.1", Port = 3128 };
ProxyManager.ApplyProxyGlobaly();
Console.WriteLine($"Proxy for http://portal.example/: {HttpClient.DefaultProxy.GetProxy(new Uri("http://portal.example/"))}");
