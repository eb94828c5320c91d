using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using AppServer;
using KNmDestuBD;
using Xunit;

public class KNmDestuTests : IDisposable
{
    /// <summary>
    /// FreePort runs once per test instance, so a host never shares a port with another test's
    /// host.
    /// </summary>
    readonly int port = FreePort();
    readonly KNmDestu server = new KNmDestu();
    /// <summary>
    /// Console.SetOut changes the writer for the whole process. The original writer is kept here so
    /// that Dispose can undo SlowReplies before the next test runs.
    /// </summary>
    readonly TextWriter console = Console.Out;
    ServiceHost host;

    public KNmDestuTests()
    {
        host = AppServerStandIn.Open(port);
    }

    public void Dispose()
    {
        // A CommunicationException from server.Dispose is ignored so that the host is still
        // aborted and the console restored.
        try { server.Dispose(); } catch (CommunicationException) { }
        // Abort ends the host at once, without the graceful close that Close would attempt.
        host.Abort();
        Console.SetOut(console);
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int free = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return free;
    }

    int Login(string user, out object dataOut, out string error)
    {
        // Set_Appserver runs before every login, always with localhost and this test's port.
        server.Set_Appserver("localhost", port.ToString());
        return server.ProgramLogin(new object[] { user }, out dataOut, out error);
    }

    void Login()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Login("ana", out dataOut, out error));
    }

    void RestartServer()
    {
        host.Abort();
        host = AppServerStandIn.Open(port);
    }

    // The stand-in logs each delta and statement that it applies; this log takes a second a line,
    // so the reply comes after the half second that SlowReplies leaves the channel to wait.
    class SlowLog : StringWriter
    {
        public override void WriteLine(string value)
        {
            Thread.Sleep(1000);
            base.WriteLine(value);
        }
    }

    void SlowReplies()
    {
        Console.SetOut(new SlowLog());
        // This reads KNmDestu's private field "com" by reflection. The shorter timeout applies
        // only to the channel object held there at this moment.
        var channel = (IContextChannel)typeof(KNmDestu).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
        // A timeout of 500 ms is shorter than the 1000 ms that SlowLog sleeps before each line, so
        // logging calls time out while the other calls still answer.
        channel.OperationTimeout = TimeSpan.FromMilliseconds(500);
    }

    [Fact]
    public void ACallBeforeSetAppserverFailsAsComException()
    {
        object dataOut;
        // No Set_Appserver has run on this object, and the test expects a COMException rather than
        // another exception type.
        Assert.Throws<COMException>(() => server.Generic(new object[] { "x" }, out dataOut));
    }

    [Fact]
    public void LoginReturnsTheServersDataOrItsErrorText()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Login("ana", out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, dataOut);
        Assert.Equal(1, Login("", out dataOut, out error));
        Assert.Contains("Usuario vacío", error);
    }

    [Fact]
    public void GenericEchoesTheArrayAndSendsANoteForDBNull()
    {
        Login();
        object dataOut;
        Assert.Equal(2, server.Generic(new object[] { "a", 1 }, out dataOut));
        Assert.Equal(new object[] { "a", 1 }, dataOut);
        Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
        Assert.Contains("NULO", (string)((object[])dataOut)[0]);
    }

    [Fact]
    public void ServerDateAndRmtCount()
    {
        Login();
        Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        Assert.Equal(3, server.GenerarRMT(new object[] { "a", "b", "c" }));
    }

    [Fact]
    public void EjecutarSQLAnswersOrReturnsTheServersError()
    {
        Login();
        object dataOut;
        string error;
        Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "SELECT 1" }, dataOut);
        Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
        Assert.Contains("SQL", error);
        SlowReplies();
        var e = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "UPDATE T SET A = 1" }, out dataOut, out error));
        Assert.Contains("El tiempo de inactividad", e.Message);
    }

    [Fact]
    public void AssignedCompanyShowsInProgramPathsAndSalidasAreUpdated()
    {
        Login();
        server.AsignaEmpresa(new object[] { "EMP01" });
        object paths;
        server.BuscarPathProgramaArreglo(new object[] { "NMNOMINA" }, "", "U", "ana", out paths);
        Assert.Equal(new object[] { "/EMP01/NMNOMINA" }, paths);
        server.ActualizarSalidas("NMNOMINA");
    }

    [Fact]
    public void MidasRecordsAndUpdates()
    {
        Login();
        Midas.IAppServer midas = server;
        object parameters = DBNull.Value, ownerData = null;
        int recsOut;
        Assert.Equal("dspEmpleados: SELECT 1 ()", midas.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "SELECT 1", ref parameters, ref ownerData));
        Assert.Equal(1, recsOut);
        Assert.Equal("", parameters);
        int errorCount;
        Assert.Equal(DBNull.Value, midas.AS_ApplyUpdates("dspEmpleados", "delta", 0, out errorCount, ref ownerData));
        Assert.Equal(0, errorCount);
        Assert.Equal("delta", ownerData);
        SlowReplies();
        var e = Assert.Throws<COMException>(() => midas.AS_ApplyUpdates("dspEmpleados", "delta", 0, out errorCount, ref ownerData));
        Assert.Contains("El tiempo de inactividad", e.Message);
    }

    [Fact]
    public void MidasRequestsComeBackFromTheServer()
    {
        Login();
        Midas.IAppServer midas = server;
        object ownerData = null, parameters = null;
        Assert.Equal("", midas.AS_DataRequest("dspEmpleados", DBNull.Value));
        Assert.Equal("dspEmpleados, dspNomina", midas.AS_GetProviderNames());
        Assert.Equal("dspNomina", midas.AS_GetParams("dspNomina", ref ownerData));
        Assert.Equal("fila", midas.AS_RowRequest("dspNomina", "fila", 1, ref ownerData));
        midas.AS_Execute("dspNomina", "DELETE FROM T", ref parameters, ref ownerData);
        Assert.Equal("DELETE FROM T", ownerData);
    }

    [Fact]
    public void AServerFaultComesBackAsComExceptionWithItsMessage()
    {
        server.Set_Appserver("localhost", port.ToString());
        object dataOut;
        var e = Assert.Throws<COMException>(() => server.Generic(new object[] { "x" }, out dataOut));
        Assert.Contains("ProgramLogin", e.Message);
    }

    [Fact]
    public void AfterARestartReconnectingCallsLogInAgainAndGenericFails()
    {
        Login();
        RestartServer();
        object dataOut;
        string error;
        // Mono reports the lost session as a timeout: the statement is not sent again, but the
        // next one goes through the new login.
        Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        RestartServer();
        object parameters = new object[] { "p" }, ownerData = null;
        int recsOut;
        // The array {"p"} joins to "p". The new host faults any call made before a login, so this
        // answer needs KNmDestu to have logged in on it again.
        Assert.Equal("dsp: SELECT 2 (p)", ((Midas.IAppServer)server).AS_GetRecords("dsp", -1, out recsOut, 0, "SELECT 2", ref parameters, ref ownerData));
        RestartServer();
        var e = Assert.Throws<COMException>(() => server.Generic(new object[] { "x" }, out dataOut));
        // Unlike AS_GetRecords above, Generic after a restart is expected to fail with the timeout
        // text.
        Assert.Contains("El tiempo de inactividad", e.Message);
    }

    [Fact]
    public void AReconnectWhoseStoredLoginIsRefusedFailsWithTheServersText()
    {
        object dataOut;
        string error;
        Assert.Equal(1, Login("", out dataOut, out error));
        RestartServer();
        var e = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        Assert.Contains("Usuario vacío", e.Message);
    }

    [Fact]
    public void LoginToAServerThatHasGoneFailsWithTheTransportMessage()
    {
        Login();
        host.Abort();
        object dataOut;
        string error;
        // With the host gone, ProgramLogin is expected to report failure through 1, a dataOut of 0
        // and a non-empty error rather than by throwing.
        Assert.Equal(1, server.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        Assert.Equal(0, dataOut);
        Assert.False(string.IsNullOrEmpty(error));
    }

    [Fact]
    public void DisposeClosesTheChannelAndDoesNothingBeforeSetAppserver()
    {
        // Disposing an object that never had Set_Appserver must not throw.
        new KNmDestu().Dispose();
        Login();
        server.Dispose();
        // After Dispose, further calls are expected to fail as COMException.
        Assert.Throws<COMException>(() => server.BuscarFechaServidor());
    }
}
