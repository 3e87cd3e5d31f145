// Does the scheduler's part, no more: creates the job named on the command line from the
// Biz.FenvoRa assembly and calls Excute(). Settings: RunJob.dll.config (src/Biz.FenvoRa/App.config).
using System;
using Windows.TaskSchedule.Extends;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: RunJob <job type name>, e.g. Biz.FenvoRa.Jobs.GetGoodsListJob");
            return 2;
        }
        Type type = typeof(Biz.FenvoRa.BO.BoShopExAccess).Assembly.GetType(args[0], true);
        ((IJob)Activator.CreateInstance(type)).Excute();
        return 0;
    }
}
