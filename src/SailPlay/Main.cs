/*
 * Logs each order change the host reports while a static running flag is set. Run sets the flag
 * and subscribes OnOrderChanged to the host's order notifications, pushing that subscription onto
 * the caller's stack, while Stop only clears the flag.
 */
using System;
using System.Collections.Generic;
using Resto.Front.Api;
using Serilog;

namespace Plugin.SailPlay
{
    public static class Main
    {
        /// <summary>
        /// Written by Run and Stop and read by OnOrderChanged; volatile so each read sees the
        /// latest write from any thread.
        /// </summary>
        private static volatile bool running;

        // The handler's subscription is released by EntryPoint on Dispose.
        public static void Run(
            Stack<IDisposable> subscriptions,
            string projectName,
            string releaseType,
            string releaseVersion)
        {
            running = true;
            subscriptions.Push(PluginContext.Notifications.OrderChanged.Subscribe(OnOrderChanged));
            Log.Information("SailPlay integration running, project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}", projectName, releaseVersion, releaseType);
        }

        // The handler stays attached until its subscription is released, but ignores changes.
        public static void Stop()
        {
            running = false;
            Log.Information("SailPlay integration stopped");
        }

        private static void OnOrderChanged(Order order)
        {
            if (running)
            {
                Log.Information("Order {Number} changed, sum {ResultSum}", order.Number, order.ResultSum);
            }
        }
    }
}
