using System;
using Renridor.CardioGX.Engine;
using Renridor.CardioGX.Engine.DAL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CardioGX.Tests
{
    /// <summary>
    /// The engine as the SessionTool starts it: in-memory database, one per test process.
    /// </summary>
    static class Engine
    {
        internal static void Start()
        {
            MMU.InitializeTeam2EngineLibrary(MMU.CardioGXApplication.SessionTool);
        }

        internal static T Run<T>(Func<IDatastoreSession, T> work)
        {
            Start();
            using (IDatastoreSession session = MMU.Changes.CreateDatastoreSession())
            {
                T result = work(session);
                MMU.Changes.Ok(session);
                return result;
            }
        }
    }
}
