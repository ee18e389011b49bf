// Does the COM caller's part: Example HOST PORT USER PASSWORD
using System;
using KAcRestaBD;

class Program
{
    static void Main(string[] args)
    {
        KAcResta resta = new KAcResta();
        resta.Set_Appserver(args[0], args[1]);
        object data;
        string error;
        // Only code 0 goes on to the data calls; the error text is printed either way.
        int code = resta.ProgramLogin(new object[] { args[2], args[3] }, out data, out error);
        Console.WriteLine("ProgramLogin: " + code + " " + error);
        if (code == 0)
        {
            Console.WriteLine("BuscarFechaServidor: " + resta.BuscarFechaServidor());
            int recsOut;
            // These are ref arguments, so they must be variables the call may overwrite.
            object parameters = DBNull.Value, ownerData = "";
            Console.WriteLine("AS_GetRecords: " + resta.AS_GetRecords("CLIENTES", -1, out recsOut, 0, "SELECT * FROM CLIENTES", ref parameters, ref ownerData));
        }
        // Reached whether or not login succeeded, but not if a call throws.
        resta.Dispose();
    }
}
