/*
 * Declares every operation the screens use to build and evaluate a pane stack. The stack covers
 * floats, films, layers and gas mixtures, and the screens also query norm results, sound
 * reduction, locations, servers and database metadata. Product lookups chain through the
 * parameters: manufacturers, then categories for a manufacturer, then products for manufacturer
 * and category, then thicknesses for a chosen element. Coatings are addressed through their parent
 * Float and a FloatSite. Floats and films can also be addressed by an int position.
 */
using System;
using System.Collections.Generic;
using Torbedex.GlassConfigurator.QuavoTix;




namespace Torbedex.GlassConfigurator.Controller
{
    public interface IControllerGUI
    {
        Int32 Slope { get; set; }
        Int32 CurrentIso { get; set; }
        String CurrentLocation { get; set; }

        /// <summary>
        /// Aktualisiert die von der Scheibe verwendeten Dickewerte, abhängig von der Glasart und der alten Dicke
        /// </summary>
        /// <param name="glas">das zu aktualisierende Glas</param>
        /// <param name="newThickness">zu verwendende Dicke</param>
        void UpdateFloatThickness(Float glas, System.Double newThickness);

        /// <summary>
        /// Aktualisiert den verwendeten Gasnachweis abhängig von der Luftschicht
        /// </summary>
        void UpdateGasMixtureThickness(GasMixture mixture, Int32 newThickness);

        /// <summary>
        /// Holt eine Liste mit allen verfügbaren Glasdicken für das aktive Gas
        /// </summary>
        List<Double> GetGasThicknesses(GasMixture myGas);
        List<String> GetFloatManufacturers();
        List<Double> GetFloatThicknesses(Float glas);
        void UpdateFilmThickness(Film film, System.Double newThickness);
        /// <summary>
        /// This overload also receives an int position alongside the film instance.
        /// </summary>
        void UpdateFilmThickness(Film film, System.Double newThickness, int position);
        void AddFloat(Float newFloat);
        void AddFilm(int Position);
        List<String> GetFilmManufacturers();
        List<Film> GetFilmProducts(string manufacturerName, string categoryName);
        List<Double> GetFilmThicknesses(Film film);
        void UpdateFilmManufacturer(Film film, string manufacturerName);
        void UpdateFilmProduct(Film film, Film newFilm);
        /// <summary>
        /// This overload picks the film to replace by its int Position instead of by instance.
        /// </summary>
        void UpdateFilmProduct(int Position, Film newFilm);
        List<String> GetFilmCategories(string manufacturerName);

        void AddFloat();
        void AddFloat(Float newFloat, int Position);
        void RemoveLastElementInConfiguration();
        void UpdateFloatManufacturer(Float glas, string manufacturerName);
        void UpdateFloatProduct(Float glas, Float newFloat);
        /// <summary>
        /// This overload picks the float to replace by its int Position instead of by instance.
        /// </summary>
        void UpdateFloatProduct(int Position, Float newFloat);
        List<String> GetFloatCategories(string manufacturerName);
        List<Float> GetFloatProducts(string manufacturerName, string categoryName);
        void UpdateLayerManufacturer(Layer layer, string manufacturerName);
        List<String> GetLayerManufacturers();
        /// <summary>
        /// A coating is identified by the Float it sits on plus the side, Left or Right, not by a
        /// Layer instance.
        /// </summary>
        void UpdateLayerProduct(Float ParentFloat, Controller.FloatSite Site, Layer newLayer);
        List<Layer> GetLayerProducts(string manufacturerName, string categoryName);
        void RemoveLayer(Float ParentFloat, Controller.FloatSite Site);
        void AddLayer(Float glas, Controller.FloatSite site);
        /// <summary>
        /// The allowed layers are queried with the same Float and FloatSite pair, so each side of a
        /// substrate is asked for separately.
        /// </summary>
        List<Layer> GetAllowedLayersForSubstrate(Float glas, Controller.FloatSite site);
        List<String> GetLayerCategories(string manufacturerName);
        /// <summary>
        /// This method takes the Float, whereas RemoveAllLayersFromVSG below takes a Film.
        /// </summary>
        void RemoveVSG(Float affectedFloat);
        INormResult GetNormResultsEN410();
        void SetEn410(INorm EN410Norm);

        /// <summary>
        /// Ruft die Liste mit allen Elementen der aktuellen Konfiguration ab
        /// </summary>
        /// <returns>Die Liste der Konfiguration</returns>
        List<IConfigurationElement> GetConfigurationList();
        /// <summary>
        /// This method takes export properties and returns the same INormResult type as
        /// GetNormResultsEN410.
        /// </summary>
        INormResult CalculateKeyValues(ExcelExportPropertys eep);
        void SetDatabaseLocation(string databaseLocation);

        void ResetConfiguration();

        /// <summary>
        /// This property is read-only, so the thickness cannot be set directly.
        /// </summary>
        Double ConfigurationThickness { get; }

        string GetDatabaseVersion();
        string GetMinimumApplicationVersion();

        bool IsUnrestricted { get; set; }
        bool GodMode { get; set; }
        bool ShowTACplusmanufacturer { get; set; }

        /// <summary>
        /// The caller names the file, and the date comes back as a long rather than a DateTime.
        /// </summary>
        long GetDatabaseCreationDate(string filename);

         SoundReductionResult GetRwFromConfiguration();

        List<string> GetLocations();

        List<FTPproperties> GetServers();

        Int32 CurrentActiveConfigurationControlIndex { get; set; }

        /// <summary>
        /// The location is passed as an argument here rather than read from CurrentLocation. The
        /// result is a string, so callers must parse it before doing arithmetic.
        /// </summary>
        string GetWindspeed(string CurrentLocation);

        /// <summary>
        /// Like GetWindspeed, this method takes the location explicitly and returns a string.
        /// </summary>
        string GetTemperatureDifference(string CurrentLocation);

        void RemoveAllLayersFromVSG(Film film);

        string Region {get; set;}

        bool AllRegionsAllowed { get; set; }


        void SetAdditionalManufacturers(string verschlüsselteListe);

        void SetCurrentLanguage(string currentLanguage);

        /// <summary>
        /// The three overloads share one name and differ only by element type. The compiler picks
        /// one from the list argument, and each returns a list of the same type it received.
        /// </summary>
        List<Torbedex.GlassConfigurator.QuavoTix.Film> FilterRegion(string Region, List<Torbedex.GlassConfigurator.QuavoTix.Film> Films);
        List<Torbedex.GlassConfigurator.QuavoTix.Float> FilterRegion(string Region, List<Torbedex.GlassConfigurator.QuavoTix.Float> Floats);
        List<Torbedex.GlassConfigurator.QuavoTix.Layer> FilterRegion(string Region, List<Torbedex.GlassConfigurator.QuavoTix.Layer> Layers);
    }
}
