// The host's part of a start: the host program itself is not rebuilt. It sets what the host knows,
// loads the plug-in, reports one order change per argument (NUMBER:SUM) and unloads it.
using System;
using System.Globalization;
using Resto.Front.Api;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            PluginContext.Operations = new OperationService
            {
                Terminal = new Terminal { Id = Guid.NewGuid(), Name = "Front 1" },
                TerminalsGroup = new TerminalsGroup { Id = Guid.NewGuid(), Name = "Hall" },
                Restaurant = new Restaurant { Name = "Harbour Cafe", DepartmentCode = "01", CompanyName = "Harbour Ltd", DepartmentId = Guid.NewGuid() }
            };
            using (Plugin.EntryPoint plugin = new Plugin.EntryPoint())
            {
                foreach (string argument in args)
                {
                    string[] parts = argument.Split(':');
                    PluginContext.Notifications.ReportOrderChanged(new Order
                    {
                        Number = int.Parse(parts[0], CultureInfo.InvariantCulture),
                        ResultSum = decimal.Parse(parts[1], CultureInfo.InvariantCulture)
                    });
                }
            }
        }
    }
}
