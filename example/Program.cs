/*
 * Runs one session against the application server the way a COM caller would. It points the facade
 * at a host and port and logs in, then picks a company and writes and reads provider rows. It then
 * calls the remaining facade methods, prints each answer and disposes the facade.
 */
using System;
using AppServerGateway;
using Midas;

namespace Example
{
    /// <summary>
    /// Does a COM caller's part: creates the facade, connects, logs in and calls it through
    /// IAppServerFacade and IAppServer. Arguments: host, port, user.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            AppServerFacade facade = new AppServerFacade();
            // Both interface views are the same object, so the IAppServer calls below go through
            // the facade that Set_Appserver and ProgramLogin prepared.
            IAppServerFacade appServerFacade = facade;
            IAppServer appServer = facade;
            appServerFacade.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int login = appServerFacade.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: {0} {1} {2}", login, Show(dataOut), error);

            appServerFacade.AsignaEmpresa(new object[] { "01" });
            int errorCount;
            object ownerData = "";
            object[] delta = { "Ana", "Luis" };
            appServer.AS_ApplyUpdates("Clientes", delta, 0, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: {0} with {1} errors", Show(delta), errorCount);
            Console.WriteLine("AS_GetProviderNames: " + Show(appServer.AS_GetProviderNames()));
            int recsOut;
            object parameters = DBNull.Value;
            object records = appServer.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: {0} rows {1}", recsOut, Show(records));
            Console.WriteLine("BuscarFechaServidor: " + appServerFacade.BuscarFechaServidor());
            int valid = appServerFacade.EjecutarSQL(new object[] { "SELECT * FROM Clientes" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: {0} {1} {2}", valid, Show(dataOut), error);
            facade.Dispose();
        }

        /// <summary>
        /// Formats nested object arrays recursively, so { "a", { 1, 2 } } prints as {a, {1, 2}};
        /// any other value goes through Convert.ToString.
        /// </summary>
        static string Show(object value)
        {
            object[] array = value as object[];
            return array != null ? "{" + string.Join(", ", Array.ConvertAll(array, Show)) + "}" : Convert.ToString(value);
        }
    }
}
