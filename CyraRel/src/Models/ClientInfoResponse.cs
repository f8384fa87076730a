/*
 * Describes a client machine: the program version and date, the operating system and whether it is
 * 64-bit, the driver names, the machine name and its IP list. It also reports the local server's
 * enabled flag, its IP and port, whether it is running, and its last message.
 */
using System.Collections.Generic;

namespace CyraRel.Models
{
    public class ClientInfoResponse : BaseResponse
    {
        public string version { get; set; }

        public string date { get; set; }

        public string operationSystem { get; set; }

        public bool is64Bit { get; set; }

        public string[] drivers { get; set; }

        public string machineName { get; set; }

        public List<string> ipList { get; set; }

        public bool localServerEnabled { get; set; }

        public string localServerIp { get; set; }

        public int localServerPort { get; set; }

        public bool localServerRunning { get; set; }

        public string localServerMessage { get; set; }
    }
}
