// Plays the COM client's part: creates KNmDestu as CreateOleObject on its ProgId would, then
// calls it as the client does. Arguments: host port user.
using System;
using System.Runtime.InteropServices;
using KNmDestuBD;

static class Program
{
    static void Main(string[] args)
    {
        // The server is disposed in the finally block, so it is released whether the calls
        // succeed, return early or throw.
        var server = new KNmDestu();
        try
        {
            // The host and port are args[0] and args[1], passed as strings. With too few arguments
            // an IndexOutOfRangeException is raised, which the COMException handler does not
            // catch, though the finally block still runs.
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int login = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Show(dataOut) + " " + error);
            // A result of 1 means the login was refused, which the tests expect for an empty user.
            // The remaining calls are skipped and the server is still disposed.
            if (login == 1) return;

            object echo;
            Console.WriteLine("Generic: " + server.Generic(new object[] { "a", "b" }, out echo) + " " + Show(echo));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            server.AsignaEmpresa(new object[] { "EMP01" });
            object paths;
            server.BuscarPathProgramaArreglo(new object[] { "NMNOMINA" }, "", "U", args[2], out paths);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(paths));
            object rows;
            Console.WriteLine("EjecutarSQL: " + server.EjecutarSQL(new object[] { "SELECT 1" }, out rows, out error) + " " + Show(rows));

            // The same object is used through its Midas interface. This conversion compiles only
            // because KNmDestu implements Midas.IAppServer.
            Midas.IAppServer midas = server;
            // Both values are passed by ref and may be replaced by the call, but only the result
            // and recsOut are printed.
            object parameters = DBNull.Value, ownerData = null;
            int recsOut;
            object records = midas.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "SELECT * FROM EMPLEADOS", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + records + " (" + recsOut + ")");
        }
        catch (COMException e)
        {
            Console.WriteLine("COMException: " + e.Message);
        }
        finally
        {
            server.Dispose();
        }
    }

    static string Show(object value)
    {
        var items = value as object[];
        // Arrays print element by element, so {"a", "b"} shows as "[a, b]". Any other value goes
        // through Convert.ToString, which turns null into "".
        return items == null ? Convert.ToString(value) : "[" + string.Join(", ", items) + "]";
    }
}
