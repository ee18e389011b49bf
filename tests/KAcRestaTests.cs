/*
 * Runs KAcResta end to end against the KAcRestaServer host over real net.tcp. One server, started
 * by the class's static fields, serves all tests, and its console output is captured so void calls
 * can be checked by the line the server prints. The server refuses calls before ProgramLogin, so
 * most tests start from LoggedIn.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KAcRestaBD;
using Xunit;

// Drives KAcResta as the COM caller does, against the stand-in server hosted on a localhost port.
public class KAcRestaTests
{
    /// <summary>
    /// Holds every line the server has printed across all tests, so assertions on it use Contains.
    /// </summary>
    static readonly StringWriter log = new StringWriter();
    static readonly int port = FreePort();
    /// <summary>
    /// Static initializers run in textual order when a test first reads port, so log exists before
    /// Open redirects the console, and the server listens before any KAcResta connects.
    /// </summary>
    static readonly ServiceHost host = Open();

    static ServiceHost Open()
    {
        Console.SetOut(TextWriter.Synchronized(log));
        return KAcRestaServer.Program.Open(port);
    }

    static int FreePort()
    {
        // Port 0 lets the OS choose a free loopback port, and stopping the listener releases it so
        // the server can bind it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int free = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return free;
    }

    static KAcResta Connect(int serverPort)
    {
        KAcResta resta = new KAcResta();
        resta.Set_Appserver("localhost", serverPort.ToString());
        return resta;
    }

    static KAcResta LoggedIn()
    {
        KAcResta resta = Connect(port);
        object data;
        string error;
        // Asserting code 0 here fails a broken login at once rather than as a session fault in a
        // later call.
        Assert.Equal(0, resta.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
        return resta;
    }

    [Fact]
    public void ProgramLogin_ReturnsServerCodeDataAndError()
    {
        using (KAcResta resta = Connect(port))
        {
            object data;
            string error;
            Assert.Equal(0, resta.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
            // data is the server's pDataOUT, which holds only the user name.
            Assert.Equal(new object[] { "ana" }, data);
            Assert.Equal("", error);

            // An empty user makes the server answer code 1 with the "Usuario vacío" message, which
            // must reach error unchanged.
            Assert.NotEqual(0, resta.ProgramLogin(new object[] { "", "clave" }, out data, out error));
            Assert.Contains("Usuario vacío", error);
        }
    }

    [Fact]
    public void IAppServer_ReachesTheServer()
    {
        using (KAcResta resta = LoggedIn())
        {
            int recsOut, errorCount;
            object parameters = new object[] { "1" }, ownerData = "owner";
            // The server answers with the operation and its arguments as text: provider, Count 5,
            // Options 1, CommandText, the Params array and OwnerData, in that order. RecsOut comes
            // back as Count.
            Assert.Equal("AS_GetRecords [\"CLIENTES\",5,1,\"SELECT\",[\"1\"],\"owner\"]", resta.AS_GetRecords("CLIENTES", 5, out recsOut, 1, "SELECT", ref parameters, ref ownerData));
            Assert.Equal(5, recsOut);
            // Params comes back as an empty string, although the server leaves its copy unchanged.
            Assert.Equal("", parameters);
            // The server returns null, and the caller must receive DBNull.Value.
            Assert.Equal(DBNull.Value, resta.AS_ApplyUpdates("PEDIDOS", new byte[] { 1, 2 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal("AS_DataRequest [\"FACTURAS\",[\"x\",7]]", resta.AS_DataRequest("FACTURAS", new object[] { "x", 7 }));
            Assert.Equal("AS_GetParams [\"CLIENTES\",\"owner\"]", resta.AS_GetParams("CLIENTES", ref ownerData));
            Assert.Equal("AS_RowRequest [\"CLIENTES\",\"fila\",2,\"owner\"]", resta.AS_RowRequest("CLIENTES", "fila", 2, ref ownerData));
            object executeParams = 3;
            resta.AS_Execute("PROVEEDORES", "DELETE", ref executeParams, ref ownerData);
            // Unlike AS_GetRecords, AS_Execute leaves the caller's Params as it was.
            Assert.Equal(3, executeParams);
            // The server lists each distinct first argument of AS_ calls in first-use order.
            // CLIENTES appears once though used three times, and only this test's providers are
            // expected.
            Assert.Equal("CLIENTES,PEDIDOS,FACTURAS,PROVEEDORES", resta.AS_GetProviderNames());
        }
    }

    [Fact]
    public void ProxyValueRules_DBNullAndNullBecomeEmpty()
    {
        using (KAcResta resta = LoggedIn())
        {
            int recsOut;
            object parameters = DBNull.Value, ownerData = "";
            // A null CommandText arrives as "", and DBNull.Value parameters arrive as an array
            // holding one empty string.
            Assert.Equal("AS_GetRecords [\"CLIENTES\",-1,0,\"\",[\"\"],\"\"]", resta.AS_GetRecords("CLIENTES", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal("", parameters);
            Assert.Equal("AS_DataRequest [\"CLIENTES\",[\"\"]]", resta.AS_DataRequest("CLIENTES", DBNull.Value));
            object data;
            // DBNull.Value for an array argument likewise becomes a one-element array of "", so
            // Generic's echo has length 1.
            Assert.Equal(1, resta.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, data);
        }
    }

    [Fact]
    public void BuscarFechaServidor_GivesTheServerClock()
    {
        using (KAcResta resta = LoggedIn())
            Assert.InRange(resta.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void Generic_ReturnsServerCodeAndData()
    {
        using (KAcResta resta = LoggedIn())
        {
            object data;
            // The server echoes pDataIN and returns its length.
            Assert.Equal(2, resta.Generic(new object[] { "a", 1 }, out data));
            Assert.Equal(new object[] { "a", 1 }, data);
        }
    }

    [Fact]
    public void EjecutarSQL_ReturnsServerCodeDataAndError()
    {
        using (KAcResta resta = LoggedIn())
        {
            object data;
            string error;
            Assert.Equal(1, resta.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            Assert.Equal(new object[] { "SELECT 1" }, data);
            Assert.Equal("", error);
        }
    }

    [Fact]
    public void BuscarPathProgramaArreglo_ReturnsServerData()
    {
        using (KAcResta resta = LoggedIn())
        {
            object data;
            resta.BuscarPathProgramaArreglo(new object[] { "NOMINA" }, "p", "A", "ana", out data);
            // The server appends the three strings to the program array.
            Assert.Equal(new object[] { "NOMINA", "p", "A", "ana" }, data);
        }
    }

    [Fact]
    public void ActualizarSalidas_ReachesTheServer()
    {
        using (KAcResta resta = LoggedIn())
            resta.ActualizarSalidas("PROG01");
        // A void call is checked through the log, where the server prints the operation, the
        // session's user and the arguments.
        Assert.Contains("ActualizarSalidas (ana) [\"PROG01\"]", log.ToString());
    }

    [Fact]
    public void GenerarRMT_ReturnsServerCode()
    {
        using (KAcResta resta = LoggedIn())
            Assert.Equal(3, resta.GenerarRMT(new object[] { "r", "m", "t" }));
    }

    [Fact]
    public void AsignaEmpresa_ReachesTheServer()
    {
        using (KAcResta resta = LoggedIn())
            resta.AsignaEmpresa(new object[] { "EMP9" });
        Assert.Contains("AsignaEmpresa (ana) [\"EMP9\"]", log.ToString());
    }

    [Fact]
    public void Errors_ReachTheCallerAsCOMException()
    {
        using (KAcResta resta = Connect(port))
            Assert.Equal("Sesión no iniciada, no se puede ejecutar BuscarFechaServidor", Assert.Throws<COMException>(() => resta.BuscarFechaServidor()).Message);
        using (KAcResta resta = LoggedIn())
        {
            object data;
            string error;
            // A string where an array is expected must surface as a COMException whose message
            // starts with the exception type name and two spaces.
            Assert.StartsWith("System.InvalidCastException  ", Assert.Throws<COMException>(() => resta.EjecutarSQL("SELECT 1", out data, out error)).Message);
        }
    }

    [Fact]
    public void ServerGone_GivesTheInactivityMessage()
    {
        int otherPort = FreePort();
        // A separate server on its own port, so closing it leaves the shared host to the other
        // tests.
        ServiceHost other = KAcRestaServer.Program.Open(otherPort);
        using (KAcResta resta = Connect(otherPort))
        using (KAcResta login = Connect(otherPort))
        {
            object data;
            string error;
            resta.ProgramLogin(new object[] { "ana" }, out data, out error);
            login.ProgramLogin(new object[] { "ana" }, out data, out error);
            other.Close();
            // After the host closes, a data call throws the inactivity message, while ProgramLogin
            // below must report failure through its code and error instead of throwing.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => resta.BuscarFechaServidor()).Message);
            Assert.NotEqual(0, login.ProgramLogin(new object[] { "ana" }, out data, out error));
            Assert.NotEmpty(error);
        }
    }

    [Fact]
    public void Dispose_ClosesTheChannel()
    {
        KAcResta resta = LoggedIn();
        resta.Dispose();
        // After Dispose, a call must fail as a COMException naming ObjectDisposedException.
        Assert.StartsWith("System.ObjectDisposedException", Assert.Throws<COMException>(() => resta.BuscarFechaServidor()).Message);
    }
}
