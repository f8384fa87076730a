using System;

namespace CyraRel
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
        }
    }
}
