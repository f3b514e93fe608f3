/*
 * Static wrapper that forwards translation, reverse-translation and region lookups to one
 * connector, fetched once when the class is first used.
 */
using System;
using System.Collections.Generic;

namespace Torbedex.GlassConfigurator.WindowsController
{
    public static class Language
    {
        private static Connector.IConnectorGUI myConnector = Connector.ConnectorGUI.GetOnlyInstance();

        public static String Translate(String Phrase, String Language)
        {
            try
            {
                return myConnector.GetTranslation(Phrase, Language);
            }
            catch
            {
                // Any exception from the connector becomes this fixed text instead of propagating.
                return "translation not found";
            }

        }

        /// <summary>
        /// Language comes first here, unlike Translate, and exceptions propagate.
        /// </summary>
        public static String ReTranslate(String Language, String Phrase)
        {
            return myConnector.GetReTranslation(Language, Phrase);
        }

        public static List<String> GetRegions()
        {
            return myConnector.GetRegions();
        }
    }
}
