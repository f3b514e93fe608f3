/*
 * Declares the operations a user interface calls to get glazing data: panes, coatings, films,
 * gases, gap thicknesses, measurements, reference values, translations and site lists. The read
 * methods return lists. The filter methods take such a list plus a region name or an already
 * chosen coating or film, and return a list of the same element type, so a read can be followed by
 * one or more filters.
 */
using Torbedex.GlassConfigurator.QuavoTix;
using System.Collections.Generic;

namespace Torbedex.GlassConfigurator.Connector
{
    public interface IConnectorGUI
    {
        /// <summary>
        /// List of all available float glasses
        /// </summary>
        /// <param name="IsUnrestricted">Is a unrestriced float selectable</param>
        /// <returns>List of floats</returns>
        List<Float> ReadAllAvailableFloatsFromDatabase(bool IsUnrestricted);
        /// <summary>
        /// Three overloads return measurements for what the caller has chosen: a pane, a coating
        /// together with a film, or a film alone.
        /// </summary>
        List<Measurement> ReadAllAvailableMeasurementsFromDatabase(Float choosedFloat);
        List<Measurement> ReadAllAvailableMeasurementsFromDatabase(Layer choosedLayer, Film folie);
        List<Measurement> ReadAllAvailableMeasurementsFromDatabase(Film choosedFilm);
        List<Gas> ReadAllAvailableGasesFromDatabase();
        /// <summary>
        /// List of all available layers
        /// </summary>
        /// <param name="IsUnrestricted">Is a unrestriced layer selectable</param>
        /// <returns>List of Layers</returns>
        List<Layer> ReadAllAvailableLayersFromDatabase(bool IsUnrestricted);
        List<Film> ReadAllAvailableFilmsFromDatabase(bool IsUnrestricted);
        ReferenceValues ReadAllReferenceValuesFromDatabase();
        /// <summary>
        /// Has the same return type as the method above, so callers can switch between the two
        /// reference sets without other changes.
        /// </summary>
        ReferenceValues ReadAllReferenceValuesFromDatabaseGOST();
        /// <summary>
        /// List off all available gas thicknesses
        /// </summary>
        /// <returns>list of thicknesses</returns>
        List<double> ReadAllAvailableGasThicknesses();
        /// <summary>
        /// Takes the database location as a plain string.
        /// </summary>
        void SetDatabaseLocation(string databaseLocation);
        string GetTranslation(string Phrase, string Language);
        /// <summary>
        /// Takes the language before the phrase, the reverse of GetTranslation, so arguments passed
        /// by position must be swapped between the two calls.
        /// </summary>
        string GetReTranslation(string Language, string Phrase);
        string GetDatabaseVersion();
        string GetMinimumApplicationVersion();
        /// <summary>
        /// Returns the creation date as a long, not a DateTime, for the file named by the argument.
        /// </summary>
        long GetDatabaseCreationDate(string filename);
        /// <summary>
        /// List all layers, allowed for use on a glas
        /// </summary>
        /// <param name="glas">selected glass</param>
        /// <param name="PositionPane">position of glass</param>
        /// <returns>list of layers</returns>
        List<Layer> GetAllAllowedLayersForFloat(Float glas, string PositionPane);
        /// <summary>
        /// List all layers, allowed for use on a glas
        /// </summary>
        /// <param name="glas">selected glass</param>
        /// <returns>a list of layers</returns>
        List<Layer> GetAllAllowedLayersForFloat(Float glas);
        /// <summary>
        /// Looks up a sound-reduction result by a configuration hash string.
        /// </summary>
        SoundReductionResult GetRwFromHash(string configurationHash);
        /// <summary>
        /// List all locations
        /// </summary>
        /// <returns>list of locations</returns>
        List<string> GetLocations();

        /// <summary>
        /// List all regions 
        /// </summary>
        /// <returns>list of regions</returns>
        List<string> GetRegions();
        /// <summary>
        /// List all servers
        /// </summary>
        List<FTPproperties> GetServers();

        List<Layer> FilterLayerCanUsedWithFilm(List<Layer> layers, Film film);
        /// <summary>
        /// Takes the candidate list and the coating already on the other side of the pane.
        /// </summary>
        List<Layer> FilterLayerCanUsedWithLayerOnOtherSiteOfFloat(List<Layer> layers, Layer existingLayer);
        /// <summary>
        /// Filter layers, that are available in specific regions
        /// </summary>
        /// <param name="Region">QSM region</param>
        /// <param name="Layers">List of Layers</param>
        List<Layer> FilterLayersForRegion(string Region, List<Layer> Layers);
        /// <summary>
        /// Takes the region first and then the list, in the same order as FilterLayersForRegion.
        /// </summary>
        List<Film> FilterFilmsForRegion(string Region, List<Film> Films);
        List<Float> FilterFloatsForRegion(string Region, List<Float> Floats);

        /// <summary>
        /// Has the same parameters as FilterLayerCanUsedWithFilm, so the caller must choose which
        /// of the two applies.
        /// </summary>
        List<Layer> FilterLayerCanUsedWithFilmForTAC(List<Layer> layers, Film film);

    }
}
