/*
 * Loads the two bitmaps embedded in this assembly by resource name, through one ResourceManager
 * that is created on first use and kept in a static field.
 */
namespace RalsaZo.TestaCertificado.Properties
{
    internal class Resources
    {
        static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created only on the first access; every later access reuses the same manager.
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("RalsaZo.TestaCertificado.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap certificate
        {
            // GetObject returns null when no resource has this name and the cast lets null
            // through; a resource of another type throws InvalidCastException.
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("certificate"); }
        }

        internal static System.Drawing.Bitmap logo_ralsazo_128x49
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("logo_ralsazo_128x49"); }
        }
    }
}
