/*
 * Keeps one shared controller between the Windows Forms front end and the database connector: it
 * loads the catalogues of panes, gases, coatings and films along with reference values, answers
 * the GUI's manufacturer, category, product and thickness queries, and edits one ordered
 * configuration list of panes, gas gaps and interlayer films. Which catalogue entries appear
 * depends on the mode flags, the additional-manufacturer bit mask and Region, so these should be
 * set before SetDatabaseLocation or ResetConfiguration loads the catalogues. Edits find elements
 * by their Position, which GetConfigurationList renumbers to list indices. CalculateKeyValues
 * refreshes every element's measurements and hands the list to the norm kernel supplied through
 * SetEn410. GetRwFromConfiguration turns the list into a positional key for the sound-reduction
 * lookup.
 */
using System;
using System.Collections.Generic;
using Torbedex.GlassConfigurator.QuavoTix;
using Torbedex.GlassConfigurator.Connector;
using System.Collections;

namespace Torbedex.GlassConfigurator.Controller
{
    public class ControllerGUI : IControllerGUI
    {
        #region variables

        #region controller variables

        /// <summary>
        /// Created by GetOnlyInstance on first use; the constructor is private, so every caller
        /// shares this one controller and its configuration list.
        /// </summary>
        private static ControllerGUI instance;
        /// <summary>
        /// Reference values for the selected norm, reloaded on every catalogue load and every
        /// CalculateKeyValues call. GetWindspeed and GetTemperatureDifference read its Locations,
        /// so they throw a NullReferenceException until a database has been loaded.
        /// </summary>
        private ReferenceValues references;
        /// <summary>
        /// Calculation kernel injected through SetEn410. It is called for both norms, which it
        /// tells apart by Constraints.Norm, and it must be set before CalculateKeyValues runs.
        /// </summary>
        private INorm en410;
        /// <summary>
        /// Result of the latest CalculateKeyValues call; GetNormResultsEN410 hands it out again
        /// without recalculating.
        /// </summary>
        private INormResult normResultsEN410;

        //Konfigurator unrestriced oder als Endkundenversion
        private bool isUnrestricted = false;
        //true => hersteller die mit _ beginnen werden sichtbar.
        private bool godMode = false;
        //true => hersteller TAC+ wird sichtbar.
        private bool showTACplusmanufacturer = false;
        //false => nur produte sichbar die für die region voreingestellt sind.
        private bool allRegionsAllowed = false;

        //index des aktuellen scheibenpakets welches gerade bearbeitet wird
        private int currentActiveConfigurationControlIndex = 0;
        //current location aktueller standort für kälteberechnung
        private string currentLocation;
        //current region
        private string region;
        //codierte liste zusätzlicher hersteller
        private string verschlüsselteListe;
        //neigung in grad
        private int slope = 90;
        //current norm
        private int currentIso = 1;
        //current language
        private string currentLanguage;

        #endregion

        //alle verfügbaren Konfigurationsteile
        private List<IConfigurationElement> configuration = new List<IConfigurationElement>();

        /// <summary>
        /// Catalogues filled by ReadAvailableObjectsFromDatabase. Panes are filtered by region at
        /// load time, while films and coatings are filtered by region only when queried. The
        /// product getters return Clone() results of these entries, not the entries themselves.
        /// </summary>
        private List<Float> availableFloats = new List<Float>();
        /// <summary>
        /// The list must hold air, argon, crypton, sf6 and xenon at indices 0 to 4, because
        /// AddFloat builds its default gap by index after checking these names.
        /// </summary>
        private List<Gas> availableGases = new List<Gas>();
        private List<Layer> availableLayers = new List<Layer>();
        private List<Film> availableFilms = new List<Film>();

        /// <summary>
        /// Taken from the connector's own single instance when the controller is created; all
        /// catalogue, measurement, reference and sound-reduction reads go through it.
        /// </summary>
        private IConnectorGUI myConnector = ConnectorGUI.GetOnlyInstance();

        #endregion
        
        private ControllerGUI()
        {
        }

        /// <summary>
        /// The first call creates the controller, and each later call returns that same object.
        /// </summary>
        public static ControllerGUI GetOnlyInstance()
        {
            if (instance == null)
            {
                instance = new ControllerGUI();
            }

            return instance;
        }

        #region configurator-logic

        #region properties

        /// <summary>
        /// Passed to every FilterRegion call. The pane catalogue is filtered by it while loading,
        /// so a changed region reaches panes only after the catalogues are read again.
        /// </summary>
        public string Region
        {
            get
            {
                return region;
            }
            set
            {
                region = value;
            }
        }

        public string CurrentLocation
        {
            get
            {
                return currentLocation;
            }
            set
            {
                currentLocation = value;
            }
        }

        /// <summary>
        /// A value of 1 selects the first reference set and Norm.EN410, and 2 selects the second
        /// reference set and Norm.GOST. Any other value loads no new references and leaves
        /// the Constraints norm at its default.
        /// </summary>
        public int CurrentIso
        {
            get
            {
                return currentIso;
            }
            set
            {
                currentIso = value;
            }
        }

        /// <summary>
        /// Tilt in degrees, copied into Constraints.Slope for each calculation; it starts at 90.
        /// </summary>
        public int Slope
        {
            get
            {
                return slope;
            }
            set
            {
                slope = value;
            }
        }

        /// <summary>
        /// When true, every region filtering step is skipped, both at load time and in the product
        /// and coating queries.
        /// </summary>
        public bool AllRegionsAllowed
        {
            get
            {
                return allRegionsAllowed;
            }
            set
            {
                allRegionsAllowed = value;
            }
        }

        /// <summary>
        /// Decides which manufacturer names the getters list, which coating set
        /// GetAllowedLayersForSubstrate starts from and which film filter it uses; it is also
        /// passed to the connector when catalogues are read.
        /// </summary>
        public bool IsUnrestricted
        {
            get
            {
                return isUnrestricted;
            }
            set
            {
                isUnrestricted = value;
            }
        }

        /// <summary>
        /// When false, loading and the coating queries drop every manufacturer whose name starts
        /// with an underscore.
        /// </summary>
        public bool GodMode
        {
            get
            {
                return godMode;
            }
            set
            {
                godMode = value;
            }
        }

        /// <summary>
        /// Controls whether the one special manufacturer name compared against it appears in
        /// manufacturer lists, catalogues and coating lists.
        /// </summary>
        public bool ShowTACplusmanufacturer
        {
            get
            {
                return showTACplusmanufacturer;
            }
            set
            {
                showTACplusmanufacturer = value;
            }
        }

        /// <summary>
        /// Dicke für scheibe
        /// </summary>
        /// <param name="glas"></param>
        /// <param name="newThickness"></param>
        public void UpdateFloatThickness(Float glas, double newThickness)
        {
            //überprüfung ob die neue dicke für das produkt verfügbar ist.
            if (GetFloatThicknesses(glas).Contains(newThickness))
            {
                //ändere scheibendicke
                glas.Thickness = newThickness;
                //überschreibe alte scheibe mit neuer scheibe
                configuration[glas.Position] = glas;
            }
            else
            {
                // A pane only accepts thicknesses that the catalogue lists for its product name.
                // For example, if the product exists at 4 and 6, asking for 5 throws and nothing
                // changes. On success the passed pane replaces the list element at its Position,
                // so that Position must be current.
                throw new Exception("Float thickness (" + newThickness + ") is not allowed");
            }
        }

        /// <summary>
        /// Builds a sorted list of distinct manufacturer names from the pane catalogue.
        /// Unrestricted mode lists every name, adding the special name only when
        /// showTACplusmanufacturer is set. Otherwise it lists the fixed manufacturer name plus any
        /// name whose ManufacturerID matches a set bit in the additional-manufacturer mask.
        /// </summary>
        public List<String> GetFloatManufacturers()
        {
            List<String> manufacturersList = new List<string>();
            //alle verfügbaren hersteller werden zurückgegeben.
            if (IsUnrestricted)
            {
                foreach (Float glas in availableFloats)
                {
                    if (!manufacturersList.Contains(glas.ManufacturerName))
                    {
                        if (glas.ManufacturerName == "TAC+" && showTACplusmanufacturer)
                        {
                            manufacturersList.Add(glas.ManufacturerName);
                        }
                        if (glas.ManufacturerName != "TAC+")
                        {
                            manufacturersList.Add(glas.ManufacturerName);
                        }

                    }
                }
            }
            else
            {
                //hersteller Torbedex und verschlüsselte liste
                foreach (Float glas in availableFloats)
                {
                    if (!manufacturersList.Contains(glas.ManufacturerName))
                        if (glas.ManufacturerName == "Torbedex")
                            manufacturersList.Add(glas.ManufacturerName);
                    if (verschlüsselteListe != "")
                    {
                        // The mask string is parsed as a 32-bit integer, and bit i admits
                        // ManufacturerID i. For example, "5" sets bits 0 and 2 and admits IDs 0
                        // and 2. A null mask, the state before SetAdditionalManufacturers,
                        // converts to 0 and admits nothing extra; a non-numeric string throws. The
                        // mask is re-parsed for every catalogue item.
                        BitArray ba = new BitArray(new int[] { Convert.ToInt32(verschlüsselteListe) });
                        for (int i = 0; i < 32; i++)
                        {
                            if (ba[i])
                            {
                                if (!manufacturersList.Contains(glas.ManufacturerName) && glas.ManufacturerID == i)
                                {
                                    manufacturersList.Add(glas.ManufacturerName);
                                }
                            }
                        }
                    }
                }
            }

            //Alphabetische Sortierung
            manufacturersList.Sort();

            return manufacturersList;
        }

        public List<Float> GetFloatProducts(string manufacturerName, string categoryName)
        {
            // Matches manufacturer and category exactly and collects clones; unlike the coating
            // and film versions, the result is not sorted.
            List<Float> products = new List<Float>();

            //alle produkte welche zu dem gewählten hersteller und der kategorie passen
            foreach (Float glas in availableFloats)
            {
                if (glas.Category == categoryName && glas.ManufacturerName == manufacturerName)
                {
                    products.Add(glas.Clone());
                }
            }

            //filtern von produkte welche aus der gewählten region nicht passen
            if (!allRegionsAllowed)
            {
                // The pane catalogue was already filtered by region when loaded; this filters the
                // clones again with the current Region.
                products = FilterRegion(Region, products);

            }

            return products;
        }

        public List<String> GetFloatCategories(string manufacturerName)
        {
            // Returns the distinct categories of one manufacturer in alphabetical order; an
            // unknown manufacturer yields an empty list.
            List<String> categories = new List<string>();

            foreach (Float glas in availableFloats)
            {
                if (glas.ManufacturerName == manufacturerName)
                {
                    if (!categories.Contains(glas.Category))
                    {
                        categories.Add(glas.Category);
                    }
                }
            }

            //alphabetische sortierung der kategorien
            categories.Sort();

            return categories;
        }

        public List<double> GetFloatThicknesses(Float myfloat)
        {

            // Collects the thickness of every catalogue pane with the same product name, across
            // all manufacturers and categories, in catalogue order and keeping duplicates.
            // UpdateFloatThickness uses this as its list of allowed values.
            List<double> thicknesses = new List<double>();

            foreach (Float glas in availableFloats)
            {
                if (myfloat.ProductName == glas.ProductName)
                {
                    thicknesses.Add(glas.Thickness);
                }
            }

            return thicknesses;
        }

        /// <summary>
        /// fügt eine Scheibe am ende dem Konfigurationspaket hinzu
        /// </summary>
        /// <param name="newFloat"></param>
        public void AddFloat(Float newFloat)
        {

            // Appending uses the current Count as the insert position, so a pane that follows
            // another pane gets a default gas gap in front of it.
            AddFloat(newFloat, configuration.Count);
        }


        /// <summary>
        /// Undoes a laminate by removing a film together with one pane, because two RemoveAt calls
        /// on the same index delete the film and then the element that slid into its place.
        /// Afterwards the element at currentActiveConfigurationControlIndex is cast to Float and
        /// both of its coatings are cleared.
        /// </summary>
        public void RemoveVSG(Float affectedFloat)
        {
            //erste überprüfung am ende der elemente?
            if (affectedFloat.Position == this.configuration.Count - 1)
            {
                // The affected pane is last, so the film before it and then the pane itself are
                // removed. For example, [pane, film, pane] with the last pane affected becomes
                // [pane], and the active index drops by two to follow.
                if (configuration[affectedFloat.Position - 1].GetType() == typeof(Film))
                {
                    configuration.RemoveAt(affectedFloat.Position - 1);
                    configuration.RemoveAt(affectedFloat.Position - 1);
                    currentActiveConfigurationControlIndex--;
                    currentActiveConfigurationControlIndex--;
                }
            }

            //zweite überprüfung an erster position der elemente?
            else if (affectedFloat.Position == 0)
            {
                // The affected pane is first, so the film after it and the partner pane that moves
                // into the film's slot are removed; the affected pane stays at index 0.
                if (configuration[affectedFloat.Position + 1].GetType() == typeof(Film))
                {
                    configuration.RemoveAt(affectedFloat.Position + 1);
                    configuration.RemoveAt(affectedFloat.Position + 1);
                }

            }
            //dritte überprüfung im mittelfeld.
            else
            {
                // In the middle both sides are checked. The right film and its partner go first,
                // so the index of the left neighbour, tested next, is still valid.
                if (configuration[affectedFloat.Position + 1].GetType() == typeof(Film))
                {
                    configuration.RemoveAt(affectedFloat.Position + 1);
                    configuration.RemoveAt(affectedFloat.Position + 1);
                }
                // A film on the left causes that film and then the affected pane itself, now
                // shifted onto that index, to be removed.
                if (configuration[affectedFloat.Position - 1].GetType() == typeof(Film))
                {
                    configuration.RemoveAt(affectedFloat.Position - 1);
                    configuration.RemoveAt(affectedFloat.Position - 1);
                    currentActiveConfigurationControlIndex--;
                    currentActiveConfigurationControlIndex--;
                }
            }
            ((Float)configuration[currentActiveConfigurationControlIndex]).RightLayer = null;
            ((Float)configuration[currentActiveConfigurationControlIndex]).LeftLayer = null;
        }

        /// <summary>
        /// Fügt eine Scheibe an der postition von Position ein.
        /// </summary>
        /// <param name="newFloat">die Scheibe</param>
        /// <param name="Position">Position, die Scheibe wird im konfigurations paket angeordnet</param>
        public void AddFloat(Float newFloat, int Position)
        {
			//überprüfung ob es sich bei dem vorgänger um eine scheibe hanbdelt, dann wird ein gasmixture dazwischen eingefügt
            if (configuration.Count > 0 && configuration[Position - 1].GetType() == typeof(Float))
            {
                // A pane placed after another pane needs a gas gap between them, while after a
                // film it is inserted directly and becomes part of the laminate. The element
                // before Position is read, so Position must be at least 1 once the list holds
                // anything.
                GasMixture newGasM;
                //Gase sind normalerweise in der folgenden Reihenfolge. Prüfung soll sicherstellen, dass sich diese nicht geändert hat.
                if (availableGases[0].Name == "air" &&
                    availableGases[1].Name == "argon" &&
                    availableGases[2].Name == "crypton" &&
                    availableGases[4].Name == "xenon" &&
                    availableGases[3].Name == "sf6")
                {
                    // The default gap is 10% air and 90% argon, with crypton, sf6 and xenon at 0%.
                    // A gas catalogue with fewer than five entries throws on indexing during the
                    // name check.
                    newGasM = new GasMixture(availableGases[0], 10, availableGases[1], 90, availableGases[3], 0, availableGases[2], 0, availableGases[4], 0);
                    // The gap goes in at Position, before the new pane. In the call from
                    // AddFloat(Float), Position equals the old Count, so it lands at the end.
                    configuration.Insert(Position, newGasM);
                }
                else
                {
                    throw new Exception("Error while creating new GasMixture for additional float. Gases are not in the right order.");
                }

                // Position moves past the new gap so that the pane follows it; for example, [pane]
                // with Position 1 becomes [pane, gap, pane].
                Position++;
            }

            // The list holds the clone, not the object the caller passed in.
            Float insertFloat = newFloat.Clone();
            configuration.Insert(Position, insertFloat);
        }

        public void AddFloat()
        {
            // Picks a default pane after region filtering, unless all regions are allowed. It
            // starts as a blank Float, is replaced by the last pane of the fixed manufacturer
            // name, and is replaced again by the last 4 mm pane with the fixed product name if one
            // exists.
            Float newFloat = new Float();

            List<Float> regionFloats = availableFloats;
            
            if (!allRegionsAllowed)
            {
                regionFloats = FilterRegion(Region, regionFloats);
            }

            //hersteller torbedex zu einer scheibe hinzufügen.
            foreach (Float glas in regionFloats)
            {
                if (glas.ManufacturerName == "Torbedex")
                {
                    newFloat = glas.Clone();
                }
            }

            //dicke 4, produkt float Extraclear hinzufügen. Wenn es existiert.
            foreach (Float glas in regionFloats)
            {
                if (glas.Thickness == 4.0 && glas.ProductName == "Float Glass ExtraClear")
                {
                    newFloat = glas.Clone();
                }
            }

            AddFloat(newFloat);

        }

        public void UpdateFloatManufacturer(Float glas, string manufacturerName)
        {
            //neue scheibe erzeugen, mit dem neuen hersteller.
            UpdateFloatProduct(glas.Position, GetFloatProducts(manufacturerName, GetFloatCategories(manufacturerName)[0])[0]);
        }

        /// <summary>
        /// updatet die ausgewählte scheibe.
        /// </summary>
        /// <param name="glas">zu überschreibende Scheibe</param>
        /// <param name="newFloat">überschreibende Scheibe</param>
        public void UpdateFloatProduct(Float glas, Float newFloat)
        {
            // The slot replaced is newFloat.Position, not glas.Position, so the caller must set
            // the new pane's Position to the target index first. The new pane then takes
            // glas.Position, and an index outside the list changes nothing.
            for (int i = 0; i < configuration.Count; i++)
            {
                if (i == newFloat.Position)
                {
                    configuration[i] = newFloat;

                    configuration[i].Position = glas.Position;
                }
            }

            glas.LeftLayer = null;
            glas.RightLayer = null;
        }

        /// <summary>
        /// updatet die ausgewählte scheibe.
        /// </summary>
        /// <param name="Position">Position der zu überschreibenden Scheibe</param>
        /// <param name="newFloat">überschreibende Scheibe</param>
        public void UpdateFloatProduct(int Position, Float newFloat)
        {
            // Replaces the element at the index and renumbers the new pane to that index; an index
            // outside the list throws.
            configuration[Position] = newFloat;

            configuration[Position].Position = Position;
        }

        public void RemoveLastElementInConfiguration()
        {
            // Walks back from the end, deleting elements up to and including the nearest gas gap,
            // which strips the last pane or laminate with its gap. For example, [pane, gap, pane,
            // film, pane] becomes [pane]. Index 0 is never visited, so with no gap every element
            // but the first is removed.
            for (int i = configuration.Count - 1; i > 0; i--)
            {
                if (configuration[i].GetType() == typeof(GasMixture))
                {
                    configuration.RemoveAt(i);
                    break;
                }
                else
                {
                    configuration.RemoveAt(i);
                }
            }
        }

        public List<IConfigurationElement> GetConfigurationList()
        {
            // Renumbers each element's Position to its index and then returns the live list
            // itself. The position-based methods depend on this numbering being current after
            // inserts and removals.
            for (int i = 0; i < configuration.Count; i++)
            {
                configuration[i].Position = i;
            }
            return configuration;
        }

        /// <summary>
        /// Index of the element being edited. RemoveVSG lowers it by two when removals happen
        /// before it, then clears both coatings of the element it points to.
        /// </summary>
        public int CurrentActiveConfigurationControlIndex
        {
            get
            {
                return currentActiveConfigurationControlIndex;
            }
            set
            {
                currentActiveConfigurationControlIndex = value;
            }
        }

        /// <summary>
        /// Hersteller für Beschichtung.
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="manufacturerName"></param>
        public void UpdateLayerManufacturer(Layer layer, string manufacturerName)
        {
            Layer newLayer = GetLayerProducts(manufacturerName, GetLayerCategories(manufacturerName)[0])[0];
            // The coating is replaced on whichever pane of the configuration carries it.
            foreach (IConfigurationElement element in configuration)
            {
                if (element.GetType() == typeof(Float) && ((Float)element).LeftLayer == layer)
                {
                    ((Float)element).LeftLayer = newLayer;
                }
                if (element.GetType() == typeof(Float) && ((Float)element).RightLayer == layer)
                {
                    ((Float)element).RightLayer = newLayer;
                }
            }
        }

        /// <summary>
        /// updatet die ausgewählte beschichtung
        /// </summary>
        /// <param name="ParentFloat"></param>
        /// <param name="Site"></param>
        /// <param name="newLayer"></param>
        public void UpdateLayerProduct(Float ParentFloat, FloatSite Site, Layer newLayer)
        {
            // Writes to the list element at ParentFloat.Position rather than to ParentFloat, so a
            // stale Position coats a different element.
            if (Site == FloatSite.Left)
            {
                ((Float)configuration[ParentFloat.Position]).LeftLayer = newLayer;
            }
            if (Site == FloatSite.Right)
            {
                ((Float)configuration[ParentFloat.Position]).RightLayer = newLayer;
            }
        }

        /// <summary>
        /// Applies the same manufacturer selection as GetFloatManufacturers to the coating
        /// catalogue: all names in unrestricted mode, otherwise the fixed name plus the IDs
        /// admitted by the mask, sorted.
        /// </summary>
        public List<String> GetLayerManufacturers()
        {
            List<String> manufacturersList = new List<string>();
            //alle verfügbaren hersteller werden zurückgegeben.
            if (IsUnrestricted)
            {
                foreach (Layer layer in availableLayers)
                {
                    if (!manufacturersList.Contains(layer.ManufacturerName))
                    {
                        if (layer.ManufacturerName == "TAC+" && showTACplusmanufacturer)
                        {
                            manufacturersList.Add(layer.ManufacturerName);
                        }
                        if (layer.ManufacturerName != "TAC+")
                        {
                            manufacturersList.Add(layer.ManufacturerName);
                        }

                    }
                }
            }
            else
            {
                //hersteller Torbedex und verschlüsselte liste
                foreach (Layer layer in availableLayers)
                {
                    if (!manufacturersList.Contains(layer.ManufacturerName))
                        if (layer.ManufacturerName == "Torbedex")
                            manufacturersList.Add(layer.ManufacturerName);
                    if (verschlüsselteListe != "")
                    {
                        BitArray ba = new BitArray(new int[] { Convert.ToInt32(verschlüsselteListe) });
                        for (int i = 0; i < 32; i++)
                        {
                            if (ba[i])
                            {
                                if (!manufacturersList.Contains(layer.ManufacturerName) && layer.ManufacturerID == i)
                                {
                                    manufacturersList.Add(layer.ManufacturerName);
                                }
                            }
                        }
                    }
                }
            }

            //Alphabetische Sortierung
            manufacturersList.Sort();

            return manufacturersList;
        }

        public List<String> GetLayerCategories(string manufacturerName)
        {
            // Built from the whole coating catalogue without a region filter, so a category can be
            // listed whose products GetLayerProducts then filters out for the region.
            List<String> categories = new List<string>();

            foreach (Layer layer in availableLayers)
            {
                if (!categories.Contains(layer.Category) && layer.ManufacturerName == manufacturerName)
                {
                    categories.Add(layer.Category);
                }
            }

            //alphabetische sortierung der kategorien
            categories.Sort();

            return categories;
        }

        public List<Layer> GetLayerProducts(string manufacturerName, string categoryName)
        {
            // Clones the matching coatings, filters them by region unless all regions are allowed,
            // and sorts them with Layer's own ordering, which List.Sort requires Layer to provide.
            List<Layer> products = new List<Layer>();

            //alle produkte welche zu dem gewählten hersteller und der kategorie passen
            foreach (Layer layer in availableLayers)
            {
                if (layer.Category == categoryName && layer.ManufacturerName == manufacturerName)
                {
                    products.Add(layer.Clone());
                }
            }

            //filtern von produkte welche aus der gewählten region nicht passen
            if (!allRegionsAllowed)
            {
                products = FilterRegion(Region, products);

            }

            //alphabetische sortierung der produkte
            products.Sort();

            return products;
        }

        /// <summary>
        /// Entfernt die Beschichtung
        /// </summary>
        /// <param name="ParentFloat"></param>
        /// <param name="Site"></param>
        public void RemoveLayer(Float ParentFloat, FloatSite Site)
        {
            // Clears the coating on the list element at ParentFloat.Position, so that Position
            // must be current; the passed object itself is not touched.
            if (Site == FloatSite.Left)
            {
                ((Float)configuration[ParentFloat.Position]).LeftLayer = null;
            }
            if (Site == FloatSite.Right)
            {
                ((Float)configuration[ParentFloat.Position]).RightLayer = null;
            }
        }


        /// <summary>
        /// Hinzufügen von Beschichtung.
        /// </summary>
        /// <param name="Site"></param>
        public void AddLayer(Float glas, FloatSite site)
        {
            // Puts the first allowed coating on the chosen face and assigns the same reference to
            // glas, so the caller's object and the list element share it. When no coating is
            // allowed nothing changes. The allowed list is computed twice, and each computation
            // goes through the connector.
            if (GetAllowedLayersForSubstrate(glas, site).Count > 0)
            {
                if (site == FloatSite.Left)
                {
                    ((Float)configuration[glas.Position]).LeftLayer = GetAllowedLayersForSubstrate(glas, site)[0].Clone();
                    glas.LeftLayer = ((Float)configuration[glas.Position]).LeftLayer;
                }
                if (site == FloatSite.Right)
                {
                    ((Float)configuration[glas.Position]).RightLayer = GetAllowedLayersForSubstrate(glas, site)[0].Clone();
                    glas.RightLayer = ((Float)configuration[glas.Position]).RightLayer;
                }
            }

        }

        /// <summary>
        /// gibt die erlaubten Layer für ein ausgewähltes substrat zurück. werden die anzahl der gasmixture (Die anzahl der Zwischenräume im konfigurationspaket) gezählt werden die darin 
        /// vorkommende Gase gezählt. Davon wiederrum die anzahl der Vakuumelemente yu einem bestimmten Float. Wenn man diese mit 2 multipliziert und -1 ergibt dies für scheibe2 
        /// glas2=Pos2 => 2*1-1 = Pos1. Die Layer für das Jeweilige Glas werden in Tabelle "1pane_Pos1" geschrieben. Beim dritte Glas ist das gleiche verhalten zu beobachten Pos2=>2*2-1=Pos 3 oder links der Luftschicht 2pane_Pos3.
        /// </summary>
        /// <param name="glas"></param>
        /// <param name="site"></param>
        /// <returns></returns>
        public List<Layer> GetAllowedLayersForSubstrate(Float glas, FloatSite site)
        {
            // Starts from the coatings allowed for the face's position key, or from the whole
            // catalogue in unrestricted mode. It then narrows or empties the list by laminate
            // rules on film neighbours, by region and by manufacturer flags, and finally orders
            // it. Each neighbour test indexes around glas.Position inside its own try, so a
            // neighbour beyond either end of the list throws, is caught and counts as no laminate.
            bool isLaminateFace = false;
            try
            {
                // This marks a right face that lies on a film whose partner pane, two places on,
                // still has an uncoated facing side.
                if (configuration[glas.Position + 1].GetType() == typeof(Film) &&
                   configuration[glas.Position + 2].GetType() == typeof(Float) &&
                   ((Float)configuration[glas.Position + 2]).LeftLayer == null &&
                   site == FloatSite.Right)
                {
                    isLaminateFace = true;
                }
            }
            catch
            {
            }
            try
            {
                // This is the mirror case for a left face, looking two elements back for the film
                // and its partner pane.
                if (configuration[glas.Position - 1].GetType() == typeof(Film) &&
                    configuration[glas.Position - 2].GetType() == typeof(Float) &&
                   ((Float)configuration[glas.Position - 2]).RightLayer == null &&
                   site == FloatSite.Left)
                {
                    isLaminateFace = true;
                }
            }
            catch
            {
            }

            // The pane count is the number of gas gaps plus one, and this pane's number is the
            // gaps before it plus one. In [pane, gap, pane] the second pane is pane 2 of 2, so its
            // left face maps to position 3 ("2pane_Pos3") and its right face to position 4.
            // Laminated panes share a number because a film adds no gap.
            int NumberOfPanes = 1;
            int NumberOfPanesBeforeFloat = 1;
            //anzahl der scheibenzwischenraume wird gezählt
            foreach (IConfigurationElement element in configuration)
            {
                if (element.GetType() == typeof(GasMixture))
                {
                    NumberOfPanes++;
                    if (element.Position < glas.Position)
                    {
                        NumberOfPanesBeforeFloat++;
                    }
                }
            }

            int counter = 0;
            if (site == FloatSite.Left)
            {
                counter = (2 * NumberOfPanesBeforeFloat) - 1;
            }
            if (site == FloatSite.Right)
            {
                counter = (2 * NumberOfPanesBeforeFloat);
            }
            
            string keyValue = NumberOfPanes + "pane_Pos" + counter;

            List<Layer> allLayersForKeysValues = new List<Layer>();

            if (isUnrestricted)
            {
                // Unrestricted mode ignores the key and reads the coating catalogue again from the
                // connector. The load-time manufacturer removals therefore do not apply here, but
                // the filters at the end still do.
                allLayersForKeysValues = myConnector.ReadAllAvailableLayersFromDatabase(isUnrestricted);
 
            }
            else
            {
                // suche nach Position der beschichtung im Configurationspaket
                if (isLaminateFace)
                {
                    // A face on a film interface whose partner side is still free gets the
                    // connector's laminate coating list, chosen by pane alone without a position
                    // key.
                    allLayersForKeysValues = myConnector.GetAllAllowedLayersForFloat(glas); //laminar schichten auswählen
                }
                else
                {
                    allLayersForKeysValues = myConnector.GetAllAllowedLayersForFloat(glas, keyValue);
                }

                //unterscheidung manufactures linke oder rechte seite nicht möglich.
                try
                {
                    // A coating already on the opposite face narrows the choice to coatings the
                    // connector accepts alongside it. If the connector throws, the exception is
                    // swallowed and the list stays as it was.
                    if (site == FloatSite.Left && glas.RightLayer != null)
                    {
                        allLayersForKeysValues = myConnector.FilterLayerCanUsedWithLayerOnOtherSiteOfFloat(allLayersForKeysValues, glas.RightLayer);
                    }
                }
                catch
                {
                }
                try
                {
                    if (site == FloatSite.Right && glas.LeftLayer != null)
                    {
                        allLayersForKeysValues = myConnector.FilterLayerCanUsedWithLayerOnOtherSiteOfFloat(allLayersForKeysValues, glas.LeftLayer);
                    }
                }
                catch
                {}
            }
            try
            {
                // Only one face per film interface may be coated, so if the partner pane's facing
                // side already carries a coating, this face gets an empty list.
                if (configuration[glas.Position + 1].GetType() == typeof(Film) &&
                    configuration[glas.Position + 2].GetType() == typeof(Float) &&
                   ((Float)configuration[glas.Position + 2]).LeftLayer != null &&
                   site == FloatSite.Right)
                {
                    allLayersForKeysValues.Clear();
                }
            }
            catch
            {
            }
            try
            {
                if (configuration[glas.Position - 1].GetType() == typeof(Film) &&
                    configuration[glas.Position - 2].GetType() == typeof(Float) &&
                   ((Float)configuration[glas.Position - 2]).RightLayer != null &&
                   site == FloatSite.Left)
                {
                    allLayersForKeysValues.Clear();
                }
            }
            catch
            {
            }
            try
            {
                // For the left face of a pane laminated on its right to a partner whose far face
                // is coated, the list is emptied when either face touching the film already holds
                // a coating.
                if (configuration[glas.Position + 1].GetType() == typeof(Film) &&
                   configuration[glas.Position + 2].GetType() == typeof(Float) &&
                   ((Float)configuration[glas.Position + 2]).RightLayer != null &&
                   site == FloatSite.Left)
                {
                    if (((Float)configuration[glas.Position]).RightLayer != null ||
                        ((Float)configuration[glas.Position + 2]).LeftLayer != null)
                    {
                        allLayersForKeysValues.Clear();
                    }
                }
            }
            catch
            {
            }
            try
            {
                // This is the mirror rule for the right face of a pane laminated on its left to a
                // partner whose far face is coated.
                if (configuration[glas.Position - 1].GetType() == typeof(Film) &&
                    configuration[glas.Position - 2].GetType() == typeof(Float) &&
                   ((Float)configuration[glas.Position - 2]).LeftLayer != null &&
                   site == FloatSite.Right)
                {
                    if (((Float)configuration[glas.Position]).LeftLayer != null ||
                        ((Float)configuration[glas.Position - 2]).RightLayer != null)
                    {
                        allLayersForKeysValues.Clear();
                    }
                }
            }
            catch
            {
            }
            try
            {
                // A left face touching a film is refused when the partner's far face and this
                // pane's own right face are both coated.
                if (configuration[glas.Position - 1].GetType() == typeof(Film) &&
                   configuration[glas.Position - 2].GetType() == typeof(Float) &&
                   ((Float)configuration[glas.Position - 2]).LeftLayer != null &&
                   site == FloatSite.Left &&
                   ((Float)configuration[glas.Position]).RightLayer != null)
                {
                    allLayersForKeysValues.Clear();
                }
            }
            catch
            {
            }
            try
            {
                // This is the mirror rule for a right face: it is refused when the partner's far
                // face and this pane's left face are both coated.
                if (configuration[glas.Position + 1].GetType() == typeof(Film) &&
                    configuration[glas.Position + 2].GetType() == typeof(Float) &&
                   ((Float)configuration[glas.Position + 2]).RightLayer != null &&
                   site == FloatSite.Right &&
                   ((Float)configuration[glas.Position]).LeftLayer != null)
                {
                    allLayersForKeysValues.Clear();
                }
            }
            catch
            {
            }
            try
            {
                // On a film interface with a free partner side, the remaining coatings are matched
                // against the film in between, using the connector's unrestricted-mode filter when
                // isUnrestricted is set.
                if (configuration[glas.Position + 1].GetType() == typeof(Film) &&
                    configuration[glas.Position + 2].GetType() == typeof(Float) &&
                   ((Float)configuration[glas.Position + 2]).LeftLayer == null &&
                   site == FloatSite.Right)
                {
                    if (isUnrestricted)
                    {
                        allLayersForKeysValues = myConnector.FilterLayerCanUsedWithFilmForTAC(allLayersForKeysValues, (Film)configuration[glas.Position + 1]);
                    }
                    else
                    {
                        allLayersForKeysValues = myConnector.FilterLayerCanUsedWithFilm(allLayersForKeysValues, (Film)configuration[glas.Position + 1]);
                    }
                }
            }
            catch
            {
            }
            try
            {
                // Applies the same film compatibility filter to a left face, using the film before
                // this pane.
                if (configuration[glas.Position - 1].GetType() == typeof(Film) &&
                    configuration[glas.Position - 2].GetType() == typeof(Float) &&
                   ((Float)configuration[glas.Position - 2]).RightLayer == null &&
                   site == FloatSite.Left)
                {
                    if (isUnrestricted)
                    {
                        allLayersForKeysValues = myConnector.FilterLayerCanUsedWithFilmForTAC(allLayersForKeysValues, (Film)configuration[glas.Position - 1]);
                    }
                    else
                    {
                        allLayersForKeysValues = myConnector.FilterLayerCanUsedWithFilm(allLayersForKeysValues, (Film)configuration[glas.Position - 1]);
                    }
                }
            }
            catch
            {
            }

            // The sorted list is filled in two passes, first the coatings of the fixed
            // manufacturer name and then all others, and each group keeps the alphabetical order
            // from the sort.
            List<Layer> sortedlayerlist = new List<Layer>();

            //filtern von produkte welche aus der gewählten region nicht passen
            if (!allRegionsAllowed)
            {
                // Region filtering comes after the laminate rules, so a list already emptied stays
                // empty.
                allLayersForKeysValues = FilterRegion(Region, allLayersForKeysValues);

            }

            //alphabetische sortierung der produkte
            allLayersForKeysValues.Sort();

            //hersteller Torbedex wird ganz nach vorne sortiert.
            foreach (Layer layer in allLayersForKeysValues)
            {
                if (layer.ManufacturerName == "Torbedex")
                {
                    sortedlayerlist.Add(layer);
                }
            }
            //normalen herstellewr danach
            foreach (Layer layer in allLayersForKeysValues)
            {
                if (layer.ManufacturerName != "Torbedex")
                {
                    sortedlayerlist.Add(layer);
                }
            }
            //hersteller mit _ bzw. TAC+ werden entfernt, falls nicht freigeschaltet
            if (!godMode)
            {
                // Stepping i back after RemoveAt makes the loop re-check the element that slid
                // into slot i. For example, underscore manufacturers at slots 3 and 4 are both
                // removed.
                for (int i = 0; i < sortedlayerlist.Count; i++)
                {
                    if (sortedlayerlist[i].ManufacturerName.StartsWith("_"))
                    {
                        sortedlayerlist.RemoveAt(i);
                        i--;
                    }
                }
            }
            // Unlike the filter at load time, this removal of the special name runs whatever the
            // value of godMode.
            if (!showTACplusmanufacturer)
            {
                for (int i = 0; i < sortedlayerlist.Count; i++)
                {
                    if (sortedlayerlist[i].ManufacturerName == "TAC+")
                    {
                        sortedlayerlist.RemoveAt(i);
                        i--;
                    }
                }
            }

            return sortedlayerlist;

        }

        /// <summary>
        /// Updaatet die Dicke des Gasmixture
        /// </summary>
        /// <param name="mixture"></param>
        /// <param name="newThickness"></param>
        public void UpdateGasMixtureThickness(GasMixture mixture, int newThickness)
        {
            // Accepts whole millimetres from 2 to 100 inclusive; for example, 1 or 101 throws and
            // leaves the gap unchanged.
            if (2 <= newThickness && newThickness <= 100)
            {
                mixture.Thickness = newThickness;
            }
            else
            {
                throw new Exception("gas thickness (" + newThickness + ") is not valid: 2 <= Thickness <= 100");
            }
        }

        /// <summary>
        ///Gibt alle Werte für die Gasmixtur zurück. (2-100 mm)
        /// </summary>
        /// <param name="myGas"></param>
        /// <returns></returns>
        public List<double> GetGasThicknesses(GasMixture myGas)
        {
            return myConnector.ReadAllAvailableGasThicknesses();
        }

        #region Film
        //******Films*********

        /// <summary>
        /// gibt alle verfügbaren hersteller zurück.
        /// </summary>
        /// <returns></returns>
        public List<String> GetFilmManufacturers()
        {
            // Applies the same manufacturer selection as for panes and coatings to the film
            // catalogue, then sorts the names.
            List<String> manufacturersList = new List<string>();
            //alle verfügbaren hersteller werden zurückgegeben.
            if (IsUnrestricted)
            {
                foreach (Film film in availableFilms)
                {
                    if (!manufacturersList.Contains(film.ManufacturerName))
                    {
                        if (film.ManufacturerName == "TAC+" && showTACplusmanufacturer)
                        {
                            manufacturersList.Add(film.ManufacturerName);
                        }
                        if (film.ManufacturerName != "TAC+")
                        {
                            manufacturersList.Add(film.ManufacturerName);
                        }

                    }
                }
            }
            else
            {
                //hersteller Torbedex und verschlüsselte liste
                foreach (Film film in availableFilms)
                {
                    if (!manufacturersList.Contains(film.ManufacturerName))
						if (film.ManufacturerName == "Torbedex")
                            manufacturersList.Add(film.ManufacturerName);
                    if (verschlüsselteListe != "")
                    {
                        BitArray ba = new BitArray(new int[] { Convert.ToInt32(verschlüsselteListe) });
                        for (int i = 0; i < 32; i++)
                        {
                            if (ba[i])
                            {
                                if (!manufacturersList.Contains(film.ManufacturerName) && film.ManufacturerID == i)
                                {
                                    manufacturersList.Add(film.ManufacturerName);
                                }
                            }
                        }
                    }
                }
            }

            manufacturersList.Sort();

            return manufacturersList;
        }

        public List<String> GetFilmCategories(string manufacturerName)
        {
            List<String> categories = new List<string>();

            // Unlike pane and coating categories, film categories come from the catalogue after
            // region filtering unless all regions are allowed. A manufacturer with no films for
            // the region therefore yields an empty list.
            List<Film> regionFilms = availableFilms;
            if (!allRegionsAllowed)
            {
                regionFilms = FilterRegion(Region, availableFilms);
            }

            foreach (Film film in regionFilms)
            {
                if (film.ManufacturerName == manufacturerName)
                {
                    if (!categories.Contains(film.Category))
                    {
                        categories.Add(film.Category);
                    }
                }
            }

            //alphabetische sortierung der kategorien
            categories.Sort();

            return categories;
        }

        public List<Film> GetFilmProducts(string manufacturerName, string categoryName)
        {
            // Clones the matching films, filters them by region and sorts them with Film's own
            // ordering.
            List<Film> products = new List<Film>();

            //alle produkte welche zu dem gewählten hersteller und der kategorie passen
            foreach (Film film in availableFilms)
            {
                if (film.Category == categoryName && film.ManufacturerName == manufacturerName)
                {
                    products.Add(film.Clone());
                }
            }

            //filtern von produkte welche aus der gewählten region nicht passen
            if (!allRegionsAllowed)
            {
                products = FilterRegion(Region, products);
            }

            //alphabetische sortierung der produkte
            products.Sort();

            return products;
        }

        public void UpdateFilmThickness(Film film, double newThickness)
        {
            // Changes only the passed film, which reaches the configuration only if it is the
            // object stored in the list.
            film.Thickness = newThickness;
        }

        public void UpdateFilmThickness(Film film, double newThickness, int position)
        {
            // Sets the thickness on both the passed film and the element at position, which keeps
            // them in step even when they are different objects.
            film.Thickness = newThickness;
            configuration[position].Thickness = newThickness;
        }

        public List<double> GetFilmThicknesses(Film film)
        {
            // Collects the thickness of every catalogue film with the same product name and sorts
            // the values ascending; duplicates from different manufacturers are kept.
            List<double> thicknesses = new List<double>();

            foreach (Film p in availableFilms)
            {
                if (film.ProductName == p.ProductName)
                {
                    thicknesses.Add(p.Thickness);
                }
            }

            //liste sortieren
            thicknesses.Sort();

            return thicknesses;
        }

        public void AddFilm(int Position)
        {
            // Starts from the first film of the catalogue after region filtering, so an empty
            // catalogue throws. The last film of the fixed manufacturer name then replaces it, and
            // a 0.38 film with the fixed product name replaces that if present. Unlike AddFloat,
            // the film is inserted at Position with no gap handling.
            List<Film> regionFilms = availableFilms;
            if (!allRegionsAllowed)
            {
                regionFilms = FilterRegion(Region, availableFilms);
            }
            Film newFilm = regionFilms[0].Clone();

            //hersteller torbedex zu einer scheibe hinzufügen.
            foreach (Film film in regionFilms)
            {
                if (film.ManufacturerName == "Torbedex")
                {
                    newFilm = film.Clone();
                }
            }
            //hinzufügen von gaurdian PVB 0.38 als default
            foreach (Film film in regionFilms)
            {
                if (film.ManufacturerName == "Torbedex" &&
                    film.ProductName == "PVB Clear" &&
                    film.Thickness == 0.38)
                {
                    newFilm = film.Clone();
                }
            }

            configuration.Insert(Position, newFilm);
        }

        /// <summary>
        /// weist der folienvariable einne hersteller zu.
        /// </summary>
        /// <param name="film"></param>
        /// <param name="manufacturerName"></param>
        public void UpdateFilmManufacturer(Film film, string manufacturerName)
        {
            UpdateFilmProduct(film.Position, GetFilmProducts(manufacturerName, GetFilmCategories(manufacturerName)[0])[0]);
        }

        public void UpdateFilmProduct(Film film, Film newFilm)
        {
            UpdateFilmProduct(film.Position, newFilm);
        }

        public void UpdateFilmProduct(int Position, Film newFilm)
        {
            // Replaces the element at the index and renumbers the new film to it; coatings on the
            // neighbouring panes stay as they were.
            configuration[Position] = newFilm;

            configuration[Position].Position = Position;
        }
        #endregion
        #endregion

        // schnittstelle zum berechnungskern. ruft entsprechenden norm rechenkern zum berechnen der konfiguration auf.
        public INormResult CalculateKeyValues(ExcelExportPropertys eep)
        {

            // The steps run in a fixed order. It picks references and norm from currentIso,
            // refreshes measurements for every pane, coating and film, copies slope and location
            // into the constraints, and then calls the kernel. Each measurement list is cleared
            // before refilling, so repeated calls do not pile up entries. An empty configuration
            // skips the refresh.
            Constraints cons = new Constraints();

            // Values other than 1 and 2 keep the previously loaded references and leave the
            // Constraints norm at its default.
            if (currentIso == 1)
            {
                //referenzwerte einlesen
                references = myConnector.ReadAllReferenceValuesFromDatabase();
                //exportieren ist auch eine option bei constraints
                cons.Norm = Norm.EN410;
            }
            if (currentIso == 2)
            {
                //referenzwerte einlesen
                references = myConnector.ReadAllReferenceValuesFromDatabaseGOST();
                //exportieren ist auch eine option bei constraints
                cons.Norm = Norm.GOST;
            }

            //alle messwerte eines gewählten Float wird einzelnzen auslsesen
            if (configuration.Count > 0)
            {
                foreach (IConfigurationElement element in configuration)
                {
                    if (element.GetType() == typeof(Float))
                    {
                        ((Float)element).ClearFloatMeasurementList();
                        // Pane measurements are looked up from the pane alone.
                        List<Measurement> measurements = myConnector.ReadAllAvailableMeasurementsFromDatabase((Float)element);
                        foreach (Measurement m in measurements)
                        {
                            ((Float)element).AddFloatMeasurement(m);
                        }
                    }
                }
            }

            //alle measurementwerte eines gewählten Layer einzeln auslesen
            if (configuration.Count > 0)
            {
                foreach (IConfigurationElement element in configuration)
                {
                    if (element.GetType() == typeof(Float))
                    {
                        // The film lying against the coated face is passed along with the coating,
                        // or null when that neighbour is not a film. This needs the pane's
                        // Position to be current.
                        Film leftFilm = null;
                        if (((Float)element).LeftLayer != null)
                        {
                            try
                            {
                                // For the first pane, Position - 1 is -1, so the lookup throws,
                                // the exception is caught and leftFilm stays null.
                                if (configuration[((Float)element).Position - 1].GetType() == typeof(Film))
                                {
                                    leftFilm = (Film)configuration[((Float)element).Position - 1];
                                }
                            }
                            catch { }
                            ((Float)element).LeftLayer.ClearLayerMeasurementList();
                            List<Measurement> measurements = myConnector.ReadAllAvailableMeasurementsFromDatabase(((Float)element).LeftLayer,leftFilm);
                            foreach (Measurement m in measurements)
                            {
                                ((Float)element).LeftLayer.AddLayerMeasurement(m);
                            }
                        }
                        if (((Float)element).RightLayer != null)
                        {
                            Film rightFilm = null;
                            try
                            {
                                // For the last pane, Position + 1 is past the end, so the throw is
                                // caught and rightFilm stays null.
                                if (configuration[((Float)element).Position + 1].GetType() == typeof(Film))
                                {
                                    rightFilm = (Film)configuration[((Float)element).Position + 1];
                                }
                            }
                            catch { }
                            ((Float)element).RightLayer.ClearLayerMeasurementList();
                            List<Measurement> measurements = myConnector.ReadAllAvailableMeasurementsFromDatabase(((Float)element).RightLayer,rightFilm);
                            foreach (Measurement m in measurements)
                            {
                                ((Float)element).RightLayer.AddLayerMeasurement(m);
                            }
                        }
                    }
                }
            }

            //alle measurementwerte der Films einzelnen auslesen
            if (configuration.Count > 0)
            {
                foreach (IConfigurationElement element in configuration)
                {
                    if (element.GetType() == typeof(Film))
                    {
                        ((Film)element).ClearFilmMeasurementList();
                        List<Measurement> measurements = myConnector.ReadAllAvailableMeasurementsFromDatabase((Film)element);
                        foreach (Measurement m in measurements)
                        {
                            ((Film)element).AddFilmMeasurement(m);
                        }
                    }
                }
            }
            cons.Slope = slope;
            cons.Location = CurrentLocation;

            // A null export-properties object selects the plain calculation, otherwise the
            // overload that also takes it is called. Either result is stored for
            // GetNormResultsEN410.
            if (eep == null)
            {
                normResultsEN410 = en410.calculate(configuration, references, cons);
            }


            if (eep != null)
            {
                normResultsEN410 = en410.calculate(configuration, references, cons, eep);
            }


            return normResultsEN410;
        }

        // setzt den db pfad und liest alle objekte neu ein.
        public void SetDatabaseLocation(string databaseLocation)
        {
            // Pointing the connector at another database reloads all catalogues, but the
            // configuration list keeps its elements; ResetConfiguration also empties it.
            myConnector.SetDatabaseLocation(databaseLocation);
            ReadAvailableObjectsFromDatabase();
        }

        /// <summary>
        /// einlesen aller objekte aus der datenbank: referenzwerte, scheiben, gase, beschichtungen und filme.
        /// </summary>
        private void ReadAvailableObjectsFromDatabase()
        {
            //einlesen der referenzwerte
            if (currentIso == 1)
            {
                //referenzwerte einlesen
                references = myConnector.ReadAllReferenceValuesFromDatabase();
            }
            // Reference values follow currentIso as in CalculateKeyValues, and a value other than
            // 1 or 2 keeps the previous ones.
            if (currentIso == 2)
            {
                //referenzwerte einlesen
                references = myConnector.ReadAllReferenceValuesFromDatabaseGOST();
            }

            //alle scheibentypen einlesen
            availableFloats = myConnector.ReadAllAvailableFloatsFromDatabase(isUnrestricted);

            // Only panes are filtered by region here; coatings and films are filtered when they
            // are queried.
            if (!allRegionsAllowed)
            {
                //unterteilung der scheiben in den verschiedenen ländern.
                availableFloats = myConnector.FilterFloatsForRegion(Region, availableFloats);
            }

            //alle gase einlesen
            availableGases = myConnector.ReadAllAvailableGasesFromDatabase();

            //alle beschichtungen einlesen.
            availableLayers = myConnector.ReadAllAvailableLayersFromDatabase(isUnrestricted);

            //alle folien einlesen.
            availableFilms = myConnector.ReadAllAvailableFilmsFromDatabase(isUnrestricted);

            // The manufacturer removals run only when godMode is false. In god mode, names
            // starting with an underscore and the special name both stay, whatever
            // showTACplusmanufacturer says.
            if (!godMode)
            {
                //löschen von hersteller die mit _ beginnen.
                for (int i = 0; i < availableFloats.Count; i++)
                {
                    if (availableFloats[i].ManufacturerName.StartsWith("_"))
                    {
                        availableFloats.RemoveAt(i);
                        i--;
                    }
                }

                //löschen von hersteller TAC+
                for (int i = 0; i < availableFloats.Count; i++)
                {

                    if (availableFloats[i].ManufacturerName == "TAC+" && !showTACplusmanufacturer)
                    {
                        availableFloats.RemoveAt(i);
                        i--;
                    }
                }

                //löschen von hersteller die mit _ beginnen.
                for (int i = 0; i < availableFilms.Count; i++)
                {
                    if (availableFilms[i].ManufacturerName.StartsWith("_"))
                    {
                        availableFilms.RemoveAt(i);
                        i--;
                    }
                }
                //löschen von hersteller TAC+
                for (int i = 0; i < availableFilms.Count; i++)
                {

                    if (availableFilms[i].ManufacturerName == "TAC+" && !showTACplusmanufacturer)
                    {
                        availableFilms.RemoveAt(i);
                        i--;
                    }
                }

                //löschen von hersteller die mit _ beginnen.
                for (int i = 0; i < availableLayers.Count; i++)
                {
                    if (availableLayers[i].ManufacturerName.StartsWith("_"))
                    {
                        availableLayers.RemoveAt(i);
                        i--;
                    }
                }
                //löschen von hersteller TAC+
                for (int i = 0; i < availableLayers.Count; i++)
                {

                    if (availableLayers[i].ManufacturerName == "TAC+" && !showTACplusmanufacturer)
                    {
                        availableLayers.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        // liest alle objekte neu ein und leert die konfigurationsliste. wird von gui aufgerufen wenn neue datenbank gewählt wird.
        public void ResetConfiguration()
        {
            // Catalogues are reloaded first and then the list is emptied;
            // currentActiveConfigurationControlIndex keeps its value.
            ReadAvailableObjectsFromDatabase();

            configuration.Clear();
        }

        public INormResult GetNormResultsEN410()
        {
            return normResultsEN410;
        }

        public void SetEn410(INorm EN410Norm)
        {
            en410 = EN410Norm;
        }

        #endregion

        /// <summary>
        /// gibt die dicke der gewählten konfiguration zurück.
        /// </summary>
        public double ConfigurationThickness
        {
            get
            {
                // Adds up the thickness of every element, counting panes, gaps and films alike.
                // For example, a 4 mm pane, a 16 mm gap and a 4 mm pane give 24, and an empty list
                // gives 0.
                double thickness = 0;
                foreach (IConfigurationElement element in configuration)
                {
                    thickness = thickness + element.Thickness;
                }
                return thickness;
            }
        }

        /// <summary>
        /// datenbankversion.
        /// </summary>
        /// <returns></returns>
        public string GetDatabaseVersion()
        {
            return myConnector.GetDatabaseVersion();
        }

        /// <summary>
        /// min programversion.
        /// </summary>
        /// <returns></returns>
        public string GetMinimumApplicationVersion()
        {
            return myConnector.GetMinimumApplicationVersion();
        }

        /// <summary>
        /// datum zum megeben filenamen.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public long GetDatabaseCreationDate(string filename)
        {
            return myConnector.GetDatabaseCreationDate(filename);
        }

        /// <summary>
        /// anhand des erzeugten hashcodes wird der rwert aus der datenbank ausgelesen und zudem returned.
        /// Wird nichts gefunden, wird der hashkey der umgekehrten konfiguration benutzt.
        /// </summary>
        /// <returns></returns>
        public SoundReductionResult GetRwFromConfiguration()
        {

            // The lookup first tries the key built front to back. Only when that finds nothing
            // does it retry with the key built back to front.
            SoundReductionResult soundReduction = myConnector.GetRwFromHash(calculateHashFromConfiguration());
            if (!soundReduction.HasValues)
            {
                soundReduction = myConnector.GetRwFromHash(calculateHashFromConfigurationReverse());
            }

            return soundReduction;

        }

        /// <summary>
        /// nimmt die dicke von float, den encrypteten produktnamen von film und die dicke von film, sowie die dicke und die drei gas-werte von gasmixture.
        /// </summary>
        /// <returns></returns>
        private string calculateHashFromConfiguration()
        {
            // The key has 20 slots. A pane fills one slot with its thickness, a film fills two
            // with its scrambled product name and thickness, and a gap fills four with its
            // thickness and its argon, crypton and xenon percentages; air is not stored. Needing
            // more than 20 slots throws on indexing.
            object[] values = new object[20];


            int counter = 0;

            for (int i = 0; i < configuration.Count; i++)
            {

                if (configuration[i].GetType() == typeof(Float))
                {
                    values[counter] = ((Float)configuration[i]).Thickness.ToString();
                    counter++;
                    try
                    {
                        // A pane followed by a gap and not preceded by a film skips three slots,
                        // the room a film and second pane take in a laminate, so gaps start at the
                        // same slot either way. For the first pane, i - 1 is -1, so this test
                        // throws and is caught, and the test below adds the skip instead.
                        if (configuration[i + 1].GetType() == typeof(GasMixture) && configuration[i - 1].GetType() != typeof(Film))
                        {
                            counter++;
                            counter++;
                            counter++;
                        }
                    }
                    catch { }
                    try
                    {
                        if (configuration[i + 1].GetType() == typeof(GasMixture) && i == 0)
                        {
                            counter++;
                            counter++;
                            counter++;
                        }
                    }
                    catch { }

                }
                if (configuration[i].GetType() == typeof(Film))
                {
                    values[counter] = EncryptString(((Film)configuration[i]).ProductName.ToString());
                    counter++;
                    values[counter] = ((Film)configuration[i]).Thickness.ToString();
                    counter++;

                }
                if (configuration[i].GetType() == typeof(GasMixture))
                {
                    values[counter] = ((GasMixture)configuration[i]).Thickness.ToString();
                    counter++;
                    values[counter] = ((GasMixture)configuration[i]).Argon.Percentage.ToString();
                    counter++;
                    values[counter] = ((GasMixture)configuration[i]).Crypton.Percentage.ToString();
                    counter++;
                    values[counter] = ((GasMixture)configuration[i]).Xenon.Percentage.ToString();
                    counter++;

                }
            }

            // Empty slots still add a dash, so every key has 20 fields. For example, [4 mm pane,
            // 16 mm gap with 90% argon, 4 mm pane] gives "4----16-90-0-0-4" plus eleven more
            // dashes, and [pane, film, pane, gap, pane] also puts its gap at slot 4.
            string hashkey = "";
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null)
                {
                    hashkey = hashkey + "-" + values[i];
                }
                else
                {
                    hashkey = hashkey + "-";
                }
            }
            hashkey = hashkey.Remove(0, 1);

            return hashkey;
        }

        private string calculateHashFromConfigurationReverse()
        {
            // Walks from the last element to the first using the same slot rules, with the
            // neighbours taken in walking direction, so the key is the forward key of the reversed
            // stack. For example, [6 mm pane, 16 mm gap, 4 mm pane] gives "4----16-90-0-0-6" plus
            // eleven dashes.
            object[] values = new object[20];


            int counter = 0;

            for (int i = configuration.Count - 1; i >= 0; i--)
            {

                if (configuration[i].GetType() == typeof(Float))
                {
                    values[counter] = ((Float)configuration[i]).Thickness.ToString();
                    counter++;
                    try
                    {
                        if (configuration[i - 1].GetType() == typeof(GasMixture) && configuration[i + 1].GetType() != typeof(Film))
                        {
                            counter++;
                            counter++;
                            counter++;
                        }
                    }
                    catch { }
                    try
                    {
                        if (configuration[i - 1].GetType() == typeof(GasMixture) && i == configuration.Count - 1)
                        {
                            counter++;
                            counter++;
                            counter++;
                        }
                    }
                    catch { }

                }
                if (configuration[i].GetType() == typeof(Film))
                {
                    values[counter] = EncryptString(((Film)configuration[i]).ProductName.ToString());
                    counter++;
                    values[counter] = ((Film)configuration[i]).Thickness.ToString();
                    counter++;

                }
                if (configuration[i].GetType() == typeof(GasMixture))
                {
                    values[counter] = ((GasMixture)configuration[i]).Thickness.ToString();
                    counter++;
                    values[counter] = ((GasMixture)configuration[i]).Argon.Percentage.ToString();
                    counter++;
                    values[counter] = ((GasMixture)configuration[i]).Crypton.Percentage.ToString();
                    counter++;
                    values[counter] = ((GasMixture)configuration[i]).Xenon.Percentage.ToString();
                    counter++;

                }
            }

            string hashkey = "";
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null)
                {
                    hashkey = hashkey + "-" + values[i];
                }
                else
                {
                    hashkey = hashkey + "-";
                }
            }
            hashkey = hashkey.Remove(0, 1);

            return hashkey;
        }

        public List<string> GetLocations()
        {
            return myConnector.GetLocations();
        }

        public List<FTPproperties> GetServers()
        {
            return myConnector.GetServers();
        }

        /// <summary>
        /// Finds the location by exact name in the loaded references. The last match wins, and an
        /// unknown name returns an empty string.
        /// </summary>
        public string GetWindspeed(string CurrentLocation)
        {
            string windspeed = "";
            foreach (Location location in references.Locations)
            {
                if (location.Name == CurrentLocation)
                {
                    windspeed = location.AverageWindSpeed.ToString();
                }
            }
            return windspeed;
        }

        /// <summary>
        /// Adds 20 to the magnitude of the location's average winter temperature. For example, -10
        /// gives "30" and 5 gives "25", and an unknown name returns an empty string.
        /// </summary>
        public string GetTemperatureDifference(string CurrentLocation)
        {
            string TemperatureDifference = "";
            foreach (Location location in references.Locations)
            {
                if (location.Name == CurrentLocation)
                {
                    TemperatureDifference = (Math.Abs(location.AverageWinterTemperatur) + 20).ToString();
                }
            }
            return TemperatureDifference;
        }

        /// <summary>
        /// Verschlüsseln den gegebenen Text
        /// </summary>
        /// <param name="clearText">Klartext</param>
        /// <returns>verschlüsselter text</returns>
        private static string EncryptString(string clearText)
        {

            // Turns each character into its character code padded to three digits, so "AB" becomes
            // "065066". It then scrambles the digits in place over 100 rounds: a cursor steps by a
            // fifth of the digit count, wraps with one subtraction at the end, and adds 3 modulo
            // 10 to the digit under it.
            string hashValue = "";
            foreach (char c in clearText.ToCharArray())
            {
                //wert des zeichens speichern
                int value = Convert.ToInt32(c);
                if (value > 0 || value < 999)
                {
                    string zw = "";
                    //korrigieren des wertes um immer die gleiche stelllenzahl zu besitzen
                    if (value < 10)
                    {
                        zw = "00" + value.ToString();
                    }
                    else if (value < 100)
                    {
                        zw = "0" + value.ToString();
                    }
                    else
                    {
                        zw = value.ToString();
                    }

                    hashValue = hashValue + zw;
                }
                else
                {
                    throw new Exception("Zeichen kann nicht verschlüsselt werden: " + c);
                }
            }

            //Verschlüsselungs- Algorithmus
            //schritt 1
            int counter = 0;
            // With "065066" the step is 1. Positions 1 to 4 are hit 17 times for a net +1, and
            // positions 5 and 0 are hit 16 times for a net +8, giving "876174". A single character
            // gives a step of 0, so its first digit is hit 100 times for a net change of 0. An
            // empty name throws when the empty string is indexed.
            int offset = hashValue.Length / 5;
            for (int i = 0; i < 100; i++)
            {
                counter = counter + offset;
                if (counter > (hashValue.Length - 1))
                {
                    counter = counter - hashValue.Length;
                }
                int roundValue = Convert.ToInt32(hashValue[counter].ToString()) + 3;
                if (roundValue > 9)
                {
                    roundValue = roundValue - 10;
                }

                string replacer = Convert.ToString(roundValue);
                hashValue = hashValue.Remove(counter, 1);
                hashValue = hashValue.Insert(counter, replacer);

            }
            return hashValue;
        }

        /// <summary>
        /// Filtert alle Films bezüglich der Region heraus und gibt die liste zurück
        /// </summary>
        /// <param name="Region"></param>
        /// <param name="Films"></param>
        /// <returns></returns>
        public List<Film> FilterRegion(string Region, List<Film> Films)
        {
            // The three FilterRegion overloads each delegate to the connector's filter for their
            // element type, and callers keep using the list that is returned.
            return myConnector.FilterFilmsForRegion(Region, Films);
        }

        /// <summary>
        /// Filtert alle Floats bezüglich der Region heraus und gibt die liste zurück
        /// </summary>
        /// <param name="Region"></param>
        /// <param name="Floats"></param>
        /// <returns></returns>
        public List<Float> FilterRegion(string Region, List<Float> Floats)
        {
            return myConnector.FilterFloatsForRegion(Region, Floats);
        }

        /// <summary>
        /// Filtert alle Layers bezüglich der Region heraus und gibt die liste zurück
        /// </summary>
        /// <param name="Region"></param>
        /// <param name="Layers"></param>
        /// <returns></returns>
        public List<Layer> FilterRegion(string Region, List<Layer> Layers)
        {
            return myConnector.FilterLayersForRegion(Region, Layers);
        }

        /// <summary>
        /// Clears both coatings on the panes on either side of the film, found through
        /// film.Position. The four assignments share one try, so a missing or non-pane left
        /// neighbour leaves both sides uncleared, while a bad right neighbour leaves only the left
        /// pane cleared.
        /// </summary>
        public void RemoveAllLayersFromVSG(Film film)
        {
            try
            {
                ((Float)configuration[film.Position - 1]).LeftLayer = null;
                ((Float)configuration[film.Position - 1]).RightLayer = null;
                ((Float)configuration[film.Position + 1]).LeftLayer = null;
                ((Float)configuration[film.Position + 1]).RightLayer = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the bit-mask string read by the three manufacturer getters. It is parsed only
        /// there, so a malformed value throws only when a manufacturer list is requested.
        /// </summary>
        public void SetAdditionalManufacturers(string verschlüsselteListe)
        {
            this.verschlüsselteListe = verschlüsselteListe;
        }

        public void SetCurrentLanguage(string currentLanguage)
        {
            this.currentLanguage = currentLanguage;
        }

    }
}
