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
    /// <summary>
    /// The settings file sits next to the library's own assembly, with ".config" added to its full
    /// path.
    /// </summary>
    static readonly string Config = typeof(KNmCcxcb).Assembly.Location + ".config";
    const string Endpoint = "NetTcpBinding_IKNmCcxcbWCF";

    /// <summary>
    /// Not readonly because RestartServer replaces it; it is opened in a field initializer, so the
    /// host is listening before the constructor calls Set_Appserver.
    /// </summary>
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

    /// <summary>
    /// Disposes the library before closing the host. In DisposeClosesTheChannel the library is
    /// already disposed, so this disposes it a second time.
    /// </summary>
    public void Dispose()
    {
        library.Dispose();
        host.Close();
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
        // The server runs on the same machine, so its clock matches the test's to within the
        // one-minute margin.
        Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    object[] Login()
    {
        object dataOut;
        string error;
        Assert.Equal(1, bridge.ProgramLogin(new object[] { "NM001", "ADMIN" }, out dataOut, out error));
        Assert.Equal("No licence is available for program \"NM001\"", error);
        return (object[])dataOut;
    }

    // Mono's channel sends its preamble at its first call: when the server restarts before that
    // call, the call waits forever for the old server, so each test calls once before this.
    void RestartServer()
    {
        host.Close();
        host = AppServerService.Open(AppServerService.DefaultAddress);
    }

    /// <summary>
    /// Works because the service runs in this process: its Console.WriteLine goes to the redirected
    /// writer. The finally block puts the real writer back even when the action throws.
    /// </summary>
    static string ServerOutput(Action action)
    {
        TextWriter output = System.Console.Out;
        StringWriter capture = new StringWriter();
        System.Console.SetOut(capture);
        try { action(); }
        finally { System.Console.SetOut(output); }
        return capture.ToString();
    }

    [Fact]
    public void ProgramLoginRelaysServerRefusal()
    {
        Assert.Equal(new object[] { "NM001", "ADMIN" }, Login());
    }

    [Fact]
    public void ProgramLoginOnDroppedChannelReturnsZeroAndMessage()
    {
        Login();
        RestartServer();
        object dataOut;
        string error;
        // Unlike the calls that throw, ProgramLogin reports a dropped channel through its result:
        // 0, an output of boxed 0 and a non-empty error text.
        Assert.Equal(0, bridge.ProgramLogin(new object[] { "NM001" }, out dataOut, out error));
        Assert.Equal(0, dataOut);
        Assert.False(string.IsNullOrEmpty(error));
    }

    [Fact]
    public void GenericSendsDBNullAsEmptyStringAndArraysAsTheyAre()
    {
        object dataOut;
        // DBNull becomes a one-element array holding an empty string, so the server's
        // pDataIN.Length gives 1.
        Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, dataOut);
        Assert.Equal(2, bridge.Generic(new object[] { "a", 7 }, out dataOut));
        Assert.Equal(new object[] { "a", 7 }, dataOut);
    }

    [Fact]
    public void ArrayCallsReturnServerAnswers()
    {
        object dataOut;
        bridge.BuscarPathProgramaArreglo(new object[] { "NM001" }, "p", "T", "ADMIN", out dataOut);
        Assert.Equal(new object[] { "NM001", "p", "T", "ADMIN" }, dataOut);

        Assert.Equal(2, bridge.GenerarRMT(new object[] { 1, 2 }));

        string error;
        Assert.Equal(3, bridge.EjecutarSQL(new object[] { 1, 2, "DELETE FROM T" }, out dataOut, out error));
        Assert.Equal(new object[] { 1, 2, "DELETE FROM T" }, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void ArrayCallsWrapANonArrayWithTypeNameAndTwoSpaces()
    {
        object dataOut;
        string error;
        Action[] calls =
        {
            () => bridge.BuscarPathProgramaArreglo("NM001", "", "", "", out dataOut),
            () => bridge.GenerarRMT("NM001"),
            () => bridge.AsignaEmpresa("NM001"),
            () => bridge.EjecutarSQL("NM001", out dataOut, out error),
        };
        foreach (Action call in calls)
            Assert.StartsWith("System.InvalidCastException  ", Assert.Throws<COMException>(call).Message);
    }

    [Fact]
    public void VoidCallsReachTheServer()
    {
        string received = ServerOutput(() =>
        {
            bridge.ActualizarSalidas("NM001");
            bridge.AsignaEmpresa(new object[] { "01", 2 });
        });
        // The text matches the server's Show format: strings in quotes, arrays in braces.
        Assert.Contains("ActualizarSalidas \"NM001\"", received);
        Assert.Contains("AsignaEmpresa {\"01\", 2}", received);
    }

    [Fact]
    public void GetRecordsSendsNullTextEmptyAndWrapsParams()
    {
        int recsOut;
        object parameters = DBNull.Value;
        object ownerData = null;
        // Traced through Echo: null CommandText arrives as "" and DBNull parameters as {""},
        // giving "P" 10 0 "" {""}. Afterwards the ref parameters hold an empty string.
        Assert.Equal("\"P\" 10 0 \"\" {\"\"}",
            provider.AS_GetRecords("P", 10, out recsOut, 0, null, ref parameters, ref ownerData));
        Assert.Equal("", parameters);

        parameters = 5;
        Assert.Equal("\"P\" 10 0 \"SELECT\" {5}",
            provider.AS_GetRecords("P", 10, out recsOut, 0, "SELECT", ref parameters, ref ownerData));
        // A single non-array value 5 is wrapped into a one-element array, so the server's
        // Params.Length gives RecsOut 1.
        Assert.Equal(1, recsOut);
        Assert.Equal("", parameters);

        parameters = new object[] { "a", "b" };
        provider.AS_GetRecords("P", 10, out recsOut, 0, "SELECT", ref parameters, ref ownerData);
        Assert.Equal(2, recsOut);
    }

    [Fact]
    public void ApplyUpdatesReturnsNullAsDBNull()
    {
        int errorCount;
        object ownerData = null;
        // The server's AS_ApplyUpdates returns null, which reaches the caller as DBNull.Value.
        Assert.Equal(DBNull.Value, provider.AS_ApplyUpdates("P", "delta", 0, out errorCount, ref ownerData));
        Assert.Equal(0, errorCount);
    }

    [Fact]
    public void ProviderRequestsReturnServerAnswers()
    {
        object ownerData = "owner";
        Assert.Equal("\"P\" \"owner\"", provider.AS_GetParams("P", ref ownerData));
        Assert.Equal("\"Q\" {\"\"}", provider.AS_DataRequest("Q", DBNull.Value));
        Assert.Equal("\"Q\" {1, \"x\"}", provider.AS_DataRequest("Q", new object[] { 1, "x" }));
        Assert.Equal("\"P\" \"row\" 3", provider.AS_RowRequest("P", "row", 3, ref ownerData));
        Assert.Equal("P,Q", provider.AS_GetProviderNames());

        object parameters = 4;
        provider.AS_Execute("P", "UPDATE T", ref parameters, ref ownerData);
        // AS_Execute returns nothing, so the server's echo comes back only through the ref
        // OwnerData.
        Assert.Equal("\"P\" \"UPDATE T\" 4", ownerData);
    }

    [Fact]
    public void ServerFaultComesBackWithItsMessage()
    {
        int count;
        object parameters = DBNull.Value;
        object ownerData = null;
        Action[] calls =
        {
            () => provider.AS_ApplyUpdates("", null, 0, out count, ref ownerData),
            () => provider.AS_GetRecords("", 0, out count, 0, "", ref parameters, ref ownerData),
            () => provider.AS_DataRequest("", DBNull.Value),
            () => provider.AS_GetParams("", ref ownerData),
            () => provider.AS_RowRequest("", null, 0, ref ownerData),
            () => provider.AS_Execute("", "", ref parameters, ref ownerData),
        };
        foreach (Action call in calls)
            Assert.Equal("Unknown provider: ''", Assert.Throws<COMException>(call).Message);
    }

    // Under Mono a restarted server makes the next call on the old channel fail at once with a
    // TimeoutException, on which these three methods rebuild the session.
    [Fact]
    public void DroppedSessionReconnectsAndReplaysLogin()
    {
        Login();
        object dataOut;
        string error;
        int count;
        object parameters = DBNull.Value;
        object ownerData = null;
        Action[] reconnecting =
        {
            () => provider.AS_ApplyUpdates("P", null, 0, out count, ref ownerData),
            () => provider.AS_GetRecords("P", 0, out count, 0, "", ref parameters, ref ownerData),
            () => bridge.EjecutarSQL(new object[] { "SQL" }, out dataOut, out error),
        };
        foreach (Action call in reconnecting)
        {
            RestartServer();
            Assert.Equal("No licence is available for program \"NM001\"", Assert.Throws<COMException>(call).Message);
            // The same call on the rebuilt session then goes through without throwing.
            call();
        }
    }

    [Fact]
    public void CallsNotRetriedOnDroppedChannelNameTheException()
    {
        const string message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        object dataOut;
        Login();
        RestartServer();
        // Generic's message joins the type name and text with no separator, while
        // BuscarFechaServidor's puts two spaces between them.
        Assert.Equal("System.TimeoutException" + message,
            Assert.Throws<COMException>(() => bridge.Generic(DBNull.Value, out dataOut)).Message);
        // Builds a fresh channel so the second Login reaches the running server before the next
        // restart.
        bridge.Set_Appserver(Config, Endpoint);
        Login();
        RestartServer();
        Assert.Equal("System.TimeoutException  " + message,
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        library.Dispose();
        Assert.StartsWith("System.ObjectDisposedException  ",
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor()).Message);
        // A library that never got Set_Appserver can be disposed.
        new KNmCcxcb().Dispose();
    }
}
