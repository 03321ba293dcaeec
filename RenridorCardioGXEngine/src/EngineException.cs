using System;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Renridor.CardioGX.Engine
{
    [Serializable]
    public class Team2EngineDatabaseException: Team2EngineException
    {
            public Team2EngineDatabaseException(){}

#if !CompactFramework
            protected Team2EngineDatabaseException(SerializationInfo si, StreamingContext sc) : base(si, sc) { }
#endif

            public Team2EngineDatabaseException(string message) : base(message) { }

            public Team2EngineDatabaseException(string message, Exception innerException) : base(message, innerException) { }
    }

    [Serializable]
    public class Team2EngineDatabaseDuplicationException : Team2EngineDatabaseException
    {
            public Team2EngineDatabaseDuplicationException() { }

#if !CompactFramework
            protected Team2EngineDatabaseDuplicationException(SerializationInfo si, StreamingContext sc) : base(si, sc) { }
#endif

            public Team2EngineDatabaseDuplicationException(string message) : base(message) { }

            public Team2EngineDatabaseDuplicationException(string message, Exception innerException) : base(message, innerException) { }
    }

    [Serializable]
    public class Team2EngineOnlineModeException : Team2EngineException
    {
            public Team2EngineOnlineModeException(){}

#if !CompactFramework
            protected Team2EngineOnlineModeException(SerializationInfo si, StreamingContext sc) : base(si, sc) { }
#endif

            public Team2EngineOnlineModeException(string message) : base(message) { }

            public Team2EngineOnlineModeException(string message, Exception innerException) : base(message, innerException) { }
    }

    [Serializable]
    public class Team2EngineDatabaseInstallationException : Team2EngineException
    {
            public Team2EngineDatabaseInstallationException() { }

#if !CompactFramework
            protected Team2EngineDatabaseInstallationException(SerializationInfo si, StreamingContext sc) : base(si, sc) { }
#endif

            public Team2EngineDatabaseInstallationException(string message) : base(message) { }

            public Team2EngineDatabaseInstallationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
