// Does what a COM client does with KBpCapahBD.KBpCapah: connect, log in, a few data-provider
// and business calls, then close. Arguments: host:port service user password.
using System;
using AppServerBridge;
using Midas;

namespace Client
{
    public static class Program
    {
        /// <summary>
        /// All four arguments are needed, in order. With fewer, reading the first missing args
        /// index throws IndexOutOfRangeException before anything is printed.
        /// </summary>
        public static void Main(string[] args)
        {
            // The using block disposes the bridge after the last call, or when any call throws.
            using (KBpCapah kb = new KBpCapah())
            {
                kb.Set_Appserver(args[0], args[1]);
                object login;
                string error;
                // The login array carries the user and then the password. The same user is passed
                // again as the last argument of BuscarPathProgramaArreglo.
                int ret = kb.ProgramLogin(new object[] { args[2], args[3] }, out login, out error);
                Console.WriteLine("ProgramLogin: " + ret + " " + Show(login) + " " + error);

                // The same bridge object is used through both its data-provider and business
                // interfaces.
                IAppServer provider = kb;
                int recsOut;
                // DBNull.Value stands for no query parameters. Both values are passed by ref, so
                // the call may replace them.
                object parameters = DBNull.Value, ownerData = null;
                object records = provider.AS_GetRecords("Empleados", -1, out recsOut, 0, "select * from empleados", ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + records + " (" + recsOut + " params)");
                Console.WriteLine("AS_DataRequest: " + provider.AS_DataRequest("Empleados", new object[] { "refresh", 1 }));
                Console.WriteLine("AS_GetProviderNames: " + provider.AS_GetProviderNames());

                IAppServerCom business = kb;
                Console.WriteLine("BuscarFechaServidor: " + business.BuscarFechaServidor());
                object outData;
                ret = business.EjecutarSQL(new object[] { "select 1", 42 }, out outData, out error);
                Console.WriteLine("EjecutarSQL: " + ret + " " + Show(outData));
                business.BuscarPathProgramaArreglo(new object[] { "NOMINA" }, "p", "A", args[2], out outData);
                Console.WriteLine("BuscarPathProgramaArreglo: " + Show(outData));
            }
        }

        private static string Show(object data)
        {
            // Arrays print as "{ a, b }". Anything else goes through Convert.ToString, which turns
            // null into an empty string.
            return data is object[] ? "{ " + string.Join(", ", (object[])data) + " }" : Convert.ToString(data);
        }
    }
}
