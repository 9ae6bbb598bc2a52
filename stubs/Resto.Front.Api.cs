// Stand-in for the host's plugin API (Resto.Front.Api): no registry serves it, and the host program
// that loads the plug-in is not rebuilt. The host's part (the example, a test) fills it.
using System;
using System.Reactive.Subjects;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public static class PluginContext
    {
        public static LogService Log { get; set; } = new LogService();
        public static OperationService Operations { get; set; }
        public static NotificationService Notifications { get; set; } = new NotificationService();
    }

    // The host's plugin log, written to standard output.
    public class LogService
    {
        public void Info(string message)
        {
            Console.WriteLine("INFO " + message);
        }

        public void Warn(string message)
        {
            Console.WriteLine("WARN " + message);
        }

        public void Error(string message)
        {
            Console.WriteLine("ERROR " + message);
        }

        public void Error(string message, Exception exception)
        {
            Console.WriteLine("ERROR " + message + Environment.NewLine + exception);
        }
    }

    public class OperationService
    {
        public Terminal Terminal { get; set; }
        public TerminalsGroup TerminalsGroup { get; set; }
        public Restaurant Restaurant { get; set; }

        public Terminal GetHostTerminal()
        {
            return this.Terminal;
        }

        public TerminalsGroup GetHostTerminalsGroup()
        {
            return this.TerminalsGroup;
        }

        public Restaurant GetHostRestaurant()
        {
            return this.Restaurant;
        }
    }

    public class NotificationService
    {
        private readonly Subject<Order> orderChanged = new Subject<Order>();

        public IObservable<Order> OrderChanged
        {
            get { return this.orderChanged; }
        }

        public void ReportOrderChanged(Order order)
        {
            this.orderChanged.OnNext(order);
        }
    }

    public class Terminal
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class TerminalsGroup
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class Restaurant
    {
        public string Name { get; set; }
        public string DepartmentCode { get; set; }
        public string CompanyName { get; set; }
        public Guid DepartmentId { get; set; }
    }

    public class Order
    {
        public int Number { get; set; }
        public decimal ResultSum { get; set; }
    }
}

namespace Resto.Front.Api.Attributes
{
    // The licence module that the host checks before it loads the plug-in; only the id is held here.
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
            this.ModuleId = moduleId;
        }

        public int ModuleId { get; }
    }
}
