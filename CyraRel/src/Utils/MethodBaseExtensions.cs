using System.Reflection;

namespace CyraRel.Utils
{
    internal static class MethodBaseExtensions
    {
        /// <summary>
        /// Nome completo do método para o log: Namespace.Classe.Método
        /// </summary>
        public static string GetFullMethodName(this MethodBase method)
        {
            return method.DeclaringType == null ? method.Name : method.DeclaringType.FullName + "." + method.Name;
        }
    }
}
