/*
 * Stand-in for C1.Silverlight's resource base: the resource manager of the strings that a
 * resource class T embeds under its own full name.
 */
using System.Resources;

namespace C1.Silverlight.Resources
{
    public class Common<T>
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager(typeof(T).FullName, typeof(T).Assembly);
                }
                return resourceManager;
            }
        }
    }
}
