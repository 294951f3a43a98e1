using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmCcxcbBD;
using Xunit;

// Every test hosts the stand-in service at the address of the shipped settings.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class KNmCcxcbTests : IDisposable
{
    static readonly string Config = typeof(KNmCcxcb).Assembly.Location + ".config";
    const string Endpoint = "NetTcpBinding_IKNmCcxcbWCF";

    ServiceHost host = AppServerService.Open(AppServerService.DefaultAddress);
    readonly KNmCcxcb library = new KNmCcxcb();
    readonly IAppServerBridge bridge;
    readonly Midas.IAppServer provider;

    public KNmCcxcbTests()
    {
        bridge = library;
        provider = library;
        bridge.Set_Appserver(Config, Endpoint);
    }

    public void Dispose()
    {
        host.Abort();
    }

    [Fact]
    public void SetAppserverWithUnknownEndpointThrowsNamingIt()
    {
        Exception ex = Assert.ThrowsAny<Exception>(() => bridge.Set_Appserver(Config, "NoSuchEndpoint"));
        Assert.Contains("NoSuchEndpoint", ex.Message);
    }

    [Fact]
    public void BuscarFechaServidorReturnsServerDate()
    {
        Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }
}
