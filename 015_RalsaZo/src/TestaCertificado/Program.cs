using System;

namespace RalsaZo.TestaCertificado
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
        }
    }
}
