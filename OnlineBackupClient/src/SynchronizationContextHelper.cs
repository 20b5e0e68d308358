/*
 * Runs an action at once when the calling thread is STA; otherwise it starts the action as a task
 * on the TaskScheduler registered in the Unity container and blocks until the task completes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GarneVio.Business.Unity;
using GarneVio.KnownObjects.Framework;
using Microsoft.Practices.Unity;

namespace GarneVio.Client
{
    public static class SynchronizationContextHelper
    {
        public static void ExcuteInStaThread(Action action)
        {
            if(Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                action();
                return;
            }

            var task = new Task(action);
            var container = Singleton<Unity>.Instance.Container;
            var taskScheduler = container.Resolve<TaskScheduler>();
            task.Start(taskScheduler);
            // Wait rethrows a failure in the action wrapped in an AggregateException.
            task.Wait();
        }
    }
}
