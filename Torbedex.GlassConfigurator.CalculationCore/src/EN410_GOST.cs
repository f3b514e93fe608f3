/*
 * Computes light, solar, UV, colour and thermal figures for a glazing of one to three panes from
 * measured spectra. calculate copies the element list and lets prepareVSGs fold each
 * glass–film–glass run into one computed pane. It then brings every pane's spectrum to the pane's
 * own thickness on a 10 nm grid, applies coating corrections and combines the panes with
 * inter-reflection formulas in both stacking orders. Finally it integrates the spectra against
 * ReferenceValues tables into one result object. The fields carry that result and the laminate
 * bookkeeping between steps, so one instance must not run two calculations at once. The step order
 * matters: Ug before qi, absorptance before qi, qi before g, g before SC.
 */
using System;
using System.Collections.Generic;

using Torbedex.GlassConfigurator.QuavoTix;

namespace Torbedex.GlassConfigurator.CalculationCore
{
    /// <summary>
    /// Serves both norms through one code path: constraints.Norm picks the result type, the surface
    /// coefficients and, for GOST, location-based temperatures and wind speed, while all spectral
    /// handling is shared. Everything below the two public calculate overloads is private and reads
    /// the fields that calculate sets at its start.
    /// </summary>
    public class EN410_GOST : INorm
    {
        #region fields
        /// <summary>
        /// Result of the current call, replaced at the start of each calculate by an EN410Result or
        /// a GostResult. Several steps add into its properties with +=, so each of them must run
        /// exactly once on the fresh object. The casts to INormEN410Result or INormGostResult
        /// further down assume the type created here matches constraints.Norm.
        /// </summary>
        private INormResult mResult;
        /// <summary>
        /// Weighting tables looked up by wavelength (daylight D, solar S_global, UV U,
        /// colour-matching and illuminant tables, test colours) and by location name. It is set at
        /// the start of calculate, before any step that integrates a spectrum.
        /// </summary>
        private ReferenceValues mReferenceValues;
        /// <summary>
        /// Norm, location and slope of the current call. calculateUg and calculateQi branch on its
        /// Norm, calculateUg looks up its Location, and heatConductivityCoefficient receives its
        /// Slope.
        /// </summary>
        private Constraints mConstraints;
        /// <summary>
        /// Working copy of the caller's element list. prepareVSGs rewrites it in place, replacing
        /// each laminate's glass, film and glass by one computed Float. buildGlazingDescription
        /// later walks it to label panes and spacers.
        /// </summary>
        private List<IConfigurationElement> mConfiguration = null;
        /// <summary>
        /// Maps the index at which a computed laminate was inserted into mConfiguration to the
        /// elements it replaced, in the order glass, film, glass. calculateFloatCoating reads
        /// entries 0 and 2 for inner coatings and buildGlazingDescription lists all of them. It is
        /// cleared at the end of calculate.
        /// </summary>
        private Dictionary<int, List<IConfigurationElement>> mVSGs = new Dictionary<int, List<IConfigurationElement>>(); // < position, item >        

        /// <summary>
        /// Gas-space coefficient written by calculateUg and read by the two-pane calculateQi. In
        /// the multi-space branch it is 1 over the total resistance h; in the single-space branch
        /// it is h itself, which is already a coefficient there.
        /// </summary>
        private double mHt = 0;
        /// <summary>
        /// Coefficients of the first and second gas space, taken from the last iteration pass. Only
        /// the multi-space branch of calculateUg writes them, and the three-pane calculateQi reads
        /// them.
        /// </summary>
        private double mHt12 = 0;
        private double mHt23 = 0;

        /// <summary>
        /// Set by calulateVSG when a laminate has a coating on an inner face (2 or 3) and also one
        /// on an outer face. While it is true, calculateFloatCoating takes its laminate branch for
        /// the pane held in mVsgInnenLamiFloat. It is reset at the end of calculate.
        /// </summary>
        private bool mIsInnenLami = false;
        /// <summary>
        /// Layer built by calulateVSG. Its first measurement is the coated laminate spectrum, and
        /// that measurement's ReferenceFloat holds the same laminate computed without the inner
        /// coating. This lets the layer-against-reference routines treat the inner coating like a
        /// surface coating.
        /// </summary>
        private Layer mVsgInnenLami = new Layer();
        /// <summary>
        /// calculateFloatCoating compares this by reference with the pane it is processing, so only
        /// that exact Float object takes the laminate branch.
        /// </summary>
        private Float mVsgInnenLamiFloat = null; // the laminate that mVsgInnenLami belongs to
        #endregion

        #region INorm Member

        /// <summary>
        /// does it all
        /// </summary>
        /// <param name="configuration">configurations of the glazing</param>
        /// <param name="referenceValues">values used for the calculation</param>
        /// <param name="constraints">constaints</param>
        /// <returns>an result object containing all properties calculated</returns>
        public INormResult calculate(List<IConfigurationElement> configuration, ReferenceValues referenceValues, Constraints constraints)
        {
            // Runs the full calculation without an Excel export; the five-argument overload does
            // all the work.
            return calculate(configuration, referenceValues, constraints, null);
        }

        /// <summary>
        /// Entry point for the whole pipeline. It expects constraints.Norm to be EN410 or GOST and
        /// every Float to hold measurements. For each coating, the layer's ReferenceFloat must have
        /// a measurement of the same thickness as the layer measurement. Only one to three panes
        /// after laminate folding produce values; any other count skips every calculation step. The
        /// returned object is the one held in mResult.
        /// </summary>
        public INormResult calculate(List<IConfigurationElement> configuration, ReferenceValues referenceValues, Constraints constraints, ExcelExportPropertys excelExport = null)
        {
            // copy of the configuration list
            this.mConfiguration = new List<IConfigurationElement>();
            // The copy is shallow. prepareVSGs changes only this list, but the Float objects stay
            // shared with the caller, and floatPreparation appends thickness-converted
            // measurements to their FloatMeasurements.
            configuration.ForEach(item => this.mConfiguration.Add(item));

            // Creates the result type that matches the norm. A norm outside these two cases leaves
            // mResult as it was, and the later casts rely on this match.
            switch (constraints.Norm)
            {
                case Norm.EN410:
                    mResult = new EN410Result();
                    break;
                case Norm.GOST:
                    mResult = new GostResult();
                    break;
            }
                

            // Panes and gas spaces in configuration order; index k of floats is the k+1-th pane
            // counted from the start of the list.
            List<Float> floats = new List<Float>();
            List<GasMixture> gasMixtures = new List<GasMixture>();

            // Six surface emissivities, two per pane in stack order: n1 and n2 for the first pane,
            // n3 and n4 for the second, n5 and n6 for the third. All start as correctEpsilon(0.89)
            // ≈ 0.8374. calculateFloatCoating replaces the value of each face that carries a
            // measured coating.
            double epsilon_n1 = correctEpsilon(0.89);
            double epsilon_n2 = correctEpsilon(0.89);
            double epsilon_n3 = correctEpsilon(0.89);
            double epsilon_n4 = correctEpsilon(0.89);
            double epsilon_n5 = correctEpsilon(0.89);
            double epsilon_n6 = correctEpsilon(0.89);

            this.mReferenceValues = referenceValues;
            this.mConstraints = constraints;

            // Must run before the split below, so that each laminate reaches the pane list as one
            // computed Float. It also fills mVSGs and, for inner coatings, mIsInnenLami and the
            // laminate layer fields.
            prepareVSGs(mConfiguration);

            // GetType().Equals matches the exact type only, so subclasses are not picked up. Film
            // elements still left in the list are ignored here.
            foreach (IConfigurationElement item in mConfiguration)
            {
                if (item.GetType().Equals(typeof(Float)))
                {
                    floats.Add((Float)item);
                }
                if (item.GetType().Equals(typeof(GasMixture)))
                {
                    gasMixtures.Add((GasMixture)item);
                }
            }

            // Appends a measurement at each pane's exact thickness when none is stored, so the
            // loop below finds one for every pane.
            floatPreparation(floats);

            List<Measurement> substrates = new List<Measurement>();
            // Takes the float's measurement at exactly its own thickness, which floatPreparation
            // guarantees exists, and puts it on the 10 nm grid.
            foreach (Float current in floats)
            {
                foreach (Measurement innerCurrent in current.FloatMeasurements)
                {
                    if (innerCurrent.Thickness.Equals(current.Thickness))
                    {
                        // normalizeMeasurement resamples tau, rho and rho' onto multiples of 10
                        // nm. This is the grid that the later 10 nm loops index directly.
                        substrates.Add(normalizeMeasurement(innerCurrent));
                    }
                }
            }

            // Chooses the combination formulas by pane count. Any other count runs no branch, so
            // the result keeps its constructor values and only passes through the rounding below.
            switch (floats.Count)
            {
                case 1:
                    // With one pane, its own spectra are already the glazing's spectra.
                    Dictionary<int, double> tauLambda = TauLambda(substrates[0]);
                    Dictionary<int, double> rhoOutLambda = RhoOutLambda(substrates[0]);
                    Dictionary<int, double> rhoInLambda = RhoInLambda(substrates[0]);

                    // May replace all three dictionaries through ref and overwrite epsilon_n1 or
                    // epsilon_n2. The thickness argument equals the float's own thickness, so the
                    // coating is applied to this glass without rescaling.
                    calculateFloatCoating(floats[0], ref tauLambda, ref rhoOutLambda, ref rhoInLambda, substrates[0].Thickness, ref epsilon_n1, ref epsilon_n2);

                    // A single list holding the pane's two faces. With no gas space, calculateUg
                    // reads only entry [0][1], for the design value.
                    List<List<double>> correctEpsilonPerGasspacer = new List<List<double>>();
                    correctEpsilonPerGasspacer.Add(new List<double>());
                    correctEpsilonPerGasspacer[0].Add(epsilon_n1);
                    correctEpsilonPerGasspacer[0].Add(epsilon_n2);

                    calculateUg(gasMixtures, substrates, correctEpsilonPerGasspacer);

                    // interpolateTauLambda inserts midpoints between the 10 nm values, giving the
                    // 5 nm points that calculateTauUV steps through.
                    calculateTauUV(interpolateTauLambda(tauLambda));

                    // Fills TauV, RhoVout and RhoVin from the 10 nm spectra.
                    calculateTauVRhoVoutRhoVin(tauLambda, rhoOutLambda, rhoInLambda);
                    // Ra depends on the transmission spectrum only.
                    calculateRa(tauLambda);
                    // The colour routine steps in 5 nm and indexes the dictionaries directly, so
                    // every argument is first interpolated to 5 nm. A single pane passes its own
                    // spectra as the reversed stack as well.
                    calculateColorValuesWithReversedStack(interpolateDictIntDouble(tauLambda), interpolateDictIntDouble(rhoOutLambda), interpolateDictIntDouble(rhoInLambda), interpolateDictIntDouble(tauLambda), interpolateDictIntDouble(rhoOutLambda), interpolateDictIntDouble(rhoInLambda));

                    // Solar values. TauE and RhoEout are read by calculateAlphaE next.
                    calculateTauERhoEoutRhoEin(tauLambda, rhoOutLambda, rhoInLambda);

                    calculateAlphaE();
                    // calculateQi reads mResult.AlphaE, set by the line above, together with
                    // epsilon_n2, the pane's second face.
                    calculateQi(epsilon_n2, substrates[0]);

                    // g = TauE + qi, so both must be set first; SC then divides g.
                    calculateG();

                    calculateSC();

                    // Copies the 10 nm spectrum into mResult.SpectralValues, which generateExcel
                    // reads later.
                    exportSpectralValues(tauLambda, rhoOutLambda, rhoInLambda);

                    break;
                case 2:
                    // tau, rho1 and rho_1 hold the stack in configuration order. The *Float12
                    // dictionaries hold the same two panes combined in reverse order, the stack
                    // seen from the other side.
                    Dictionary<int, double> tau;
                    Dictionary<int, double> rho1;
                    Dictionary<int, double> rho_1;

                    Dictionary<int, double> tauFloat11;
                    Dictionary<int, double> tauFloat12;
                    Dictionary<int, double> rhoOutFloat11;
                    Dictionary<int, double> rhoOutFloat12;
                    Dictionary<int, double> rhoInFloat11;
                    Dictionary<int, double> rhoInFloat12;

                    Dictionary<int, double> tauFloat21;
                    Dictionary<int, double> rhoOutFloat21;
                    Dictionary<int, double> rhoInFloat21;

                    // Each pane's own spectra before any coating correction.
                    tauFloat11 = TauLambda(substrates[0]);
                    rhoOutFloat11 = RhoOutLambda(substrates[0]);
                    rhoInFloat11 = RhoInLambda(substrates[0]);

                    tauFloat21 = TauLambda(substrates[1]);
                    rhoOutFloat21 = RhoOutLambda(substrates[1]);
                    rhoInFloat21 = RhoInLambda(substrates[1]);

                    // corrections of the spectral values
                    bool calculatedCoatingToCalculate = false;
                    // Starts from the uncoated substrates, so calculateQi below still gets valid
                    // measurements when no pane carries a coating.
                    Measurement newMeasurementCoated1 = substrates[0];
                    Measurement newMeasurementCoated2 = substrates[1];

                    // The flag ends true if either pane has a coating. Both calls always run, each
                    // adjusting its own pane's dictionaries and face emissivities.
                    calculatedCoatingToCalculate |= calculateFloatCoating(floats[0], ref tauFloat11, ref rhoOutFloat11, ref rhoInFloat11, substrates[0].Thickness, ref epsilon_n1, ref epsilon_n2);
                    calculatedCoatingToCalculate |= calculateFloatCoating(floats[1], ref tauFloat21, ref rhoOutFloat21, ref rhoInFloat21, substrates[1].Thickness, ref epsilon_n3, ref epsilon_n4);

                    // The combination formulas take Measurements, so the corrected spectra are
                    // packed back into new Measurement objects. Keys come from the tau dictionary
                    // and must also exist in both reflectance dictionaries, or the indexer throws.
                    if (calculatedCoatingToCalculate)
                    {
                        // building measurements
                        newMeasurementCoated1 = new Measurement(substrates[0].Thickness);
                        newMeasurementCoated2 = new Measurement(substrates[1].Thickness);

                        // One MeasurementItem per wavelength carries tau, outside reflectance and
                        // inside reflectance together.
                        foreach (int item in tauFloat11.Keys)
                        {
                            newMeasurementCoated1.MeasurementItems.Add(new MeasurementItem(item, tauFloat11[item], rhoOutFloat11[item], rhoInFloat11[item]));
                        }
                        foreach (int item in tauFloat21.Keys)
                        {
                            newMeasurementCoated2.MeasurementItems.Add(new MeasurementItem(item, tauFloat21[item], rhoOutFloat21[item], rhoInFloat21[item]));
                        }

                        // Forward stack: first pane, then second.
                        tau = TauLambda(newMeasurementCoated1, newMeasurementCoated2);
                        rho1 = RhoOutLambda(newMeasurementCoated1, newMeasurementCoated2);
                        rho_1 = RhoInLambda(newMeasurementCoated1, newMeasurementCoated2);

                        // Reverse stack with the second pane first. Its rhoIn dictionary supplies
                        // RhoVin, RhoEin, the inside colours and the exported inside reflectance.
                        tauFloat12 = TauLambda(newMeasurementCoated2, newMeasurementCoated1);
                        rhoOutFloat12 = RhoOutLambda(newMeasurementCoated2, newMeasurementCoated1);
                        rhoInFloat12 = RhoInLambda(newMeasurementCoated2, newMeasurementCoated1);
                    }
                    else
                    {
                        // Without coatings, the normalized substrates are combined directly.
                        tau = TauLambda(substrates[0], substrates[1]);
                        rho1 = RhoOutLambda(substrates[0], substrates[1]);
                        rho_1 = RhoInLambda(substrates[0], substrates[1]);

                        tauFloat12 = TauLambda(substrates[1], substrates[0]);
                        rhoOutFloat12 = RhoOutLambda(substrates[1], substrates[0]);
                        rhoInFloat12 = RhoInLambda(substrates[1], substrates[0]);
                    }
                    
                    // [0] holds n2 and n3, the two faces on either side of the single gas space.
                    // [1] holds n4, which calculateUg uses only for the design value.
                    correctEpsilonPerGasspacer = new List<List<double>>();
                    correctEpsilonPerGasspacer.Add(new List<double>());
                    correctEpsilonPerGasspacer[0].Add(epsilon_n2);
                    correctEpsilonPerGasspacer[0].Add(epsilon_n3);
                    correctEpsilonPerGasspacer.Add(new List<double>());
                    correctEpsilonPerGasspacer[1].Add(epsilon_n4);

                    calculateUg(gasMixtures, substrates, correctEpsilonPerGasspacer);

                    // UV transmittance of the forward stack, interpolated to 5 nm for the UV loop.
                    calculateTauUV(interpolateTauLambda(tau));

                    // Sets TauV, RhoVout and a first RhoVin from the forward stack; the next line
                    // replaces RhoVin.
                    calculateTauVRhoVoutRhoVin(tau, rho1, rho_1);

                    // Resets RhoVin and recomputes it from the reverse stack's rhoIn.
                    calculateRhoVin(tauFloat12, rhoOutFloat12, rhoInFloat12);
                    calculateRa(tau);
                    calculateColorValuesWithReversedStack(interpolateDictIntDouble(tau), interpolateDictIntDouble(rho1), interpolateDictIntDouble(rho_1), interpolateDictIntDouble(tauFloat12), interpolateDictIntDouble(rhoOutFloat12), interpolateDictIntDouble(rhoInFloat12));

                    // As with the visible values, RhoEin from the forward stack is overwritten by
                    // the reverse-stack value on the next line.
                    calculateTauERhoEoutRhoEin(tau, rho1, rho_1);
                    calculateRhoEin(tauFloat12, rhoOutFloat12, rhoInFloat12);

                    calculateAlphaE();
                    // Uses n4, the second pane's second face, and the corrected measurements, or
                    // the substrates when nothing was coated. The absorptance of each pane comes
                    // from these.
                    calculateQi(epsilon_n4, newMeasurementCoated1, newMeasurementCoated2);

                    calculateG();

                    calculateSC();

                    // Exports tau and rho from the forward stack and rho' from the reverse stack,
                    // matching how RhoVin and RhoEin were taken.
                    exportSpectralValues(tau, rho1, rhoInFloat12);
                    break;
                case 3:
                    Dictionary<int, double> tau_;
                    Dictionary<int, double> rho1_;
                    Dictionary<int, double> rho_1_;

                    Dictionary<int, double> tauFloat11_;
                    Dictionary<int, double> rhoOutFloat11_;
                    Dictionary<int, double> rhoInFloat11_;

                    Dictionary<int, double> tauFloat21_;
                    Dictionary<int, double> rhoOutFloat21_;
                    Dictionary<int, double> rhoInFloat21_;

                    Dictionary<int, double> tauFloat31_;
                    Dictionary<int, double> rhoOutFloat31_;
                    Dictionary<int, double> rhoInFloat31_;

                    // The same steps as for two panes, extended to three.
                    tauFloat11_ = TauLambda(substrates[0]);
                    rhoOutFloat11_ = RhoOutLambda(substrates[0]);
                    rhoInFloat11_ = RhoInLambda(substrates[0]);

                    tauFloat21_ = TauLambda(substrates[1]);
                    rhoOutFloat21_ = RhoOutLambda(substrates[1]);
                    rhoInFloat21_ = RhoInLambda(substrates[1]);

                    tauFloat31_ = TauLambda(substrates[2]);
                    rhoOutFloat31_ = RhoOutLambda(substrates[2]);
                    rhoInFloat31_ = RhoInLambda(substrates[2]);

                    // corrections of the spectral values
                    bool calculatedCoatingToCalculate_ = false;
                    Measurement newMeasurementCoated1_ = substrates[0];
                    Measurement newMeasurementCoated2_ = substrates[1];
                    Measurement newMeasurementCoated3_ = substrates[2];

                    
                    // The flag ends true if any of the three panes has a coating; faces n1 to n6
                    // are updated pane by pane.
                    calculatedCoatingToCalculate_ |= calculateFloatCoating(floats[0], ref tauFloat11_, ref rhoOutFloat11_, ref rhoInFloat11_, substrates[0].Thickness, ref epsilon_n1, ref epsilon_n2);
                    calculatedCoatingToCalculate_ |= calculateFloatCoating(floats[1], ref tauFloat21_, ref rhoOutFloat21_, ref rhoInFloat21_, substrates[1].Thickness, ref epsilon_n3, ref epsilon_n4);
                    calculatedCoatingToCalculate_ |= calculateFloatCoating(floats[2], ref tauFloat31_, ref rhoOutFloat31_, ref rhoInFloat31_, substrates[2].Thickness, ref epsilon_n5, ref epsilon_n6);

                    if (calculatedCoatingToCalculate_)
                    {
                        // building measurements
                        newMeasurementCoated1_ = new Measurement(substrates[0].Thickness);
                        newMeasurementCoated2_ = new Measurement(substrates[1].Thickness);
                        newMeasurementCoated3_ = new Measurement(substrates[2].Thickness);

                        foreach (int item in tauFloat11_.Keys)
                        {
                            newMeasurementCoated1_.MeasurementItems.Add(new MeasurementItem(item, tauFloat11_[item], rhoOutFloat11_[item], rhoInFloat11_[item]));
                        }
                        foreach (int item in tauFloat21_.Keys)
                        {
                            newMeasurementCoated2_.MeasurementItems.Add(new MeasurementItem(item, tauFloat21_[item], rhoOutFloat21_[item], rhoInFloat21_[item]));
                        }
                        foreach (int item in tauFloat31_.Keys)
                        {
                            newMeasurementCoated3_.MeasurementItems.Add(new MeasurementItem(item, tauFloat31_[item], rhoOutFloat31_[item], rhoInFloat31_[item]));
                        }

                        // Forward stack in configuration order.
                        tau_ = TauLambda(newMeasurementCoated1_, newMeasurementCoated2_, newMeasurementCoated3_);
                        rho1_ = RhoOutLambda(newMeasurementCoated1_, newMeasurementCoated2_, newMeasurementCoated3_);
                        rho_1_ = RhoInLambda(newMeasurementCoated1_, newMeasurementCoated2_, newMeasurementCoated3_);
                        
                        // Reverse stack with the third pane first. It reuses the pane-three
                        // variables; their values were already copied into newMeasurementCoated3_
                        // above, so that copy must stay before this point.
                        tauFloat31_ = TauLambda(newMeasurementCoated3_, newMeasurementCoated2_, newMeasurementCoated1_);
                        rhoOutFloat31_ = RhoOutLambda(newMeasurementCoated3_, newMeasurementCoated2_, newMeasurementCoated1_);
                        rhoInFloat31_ = RhoInLambda(newMeasurementCoated3_, newMeasurementCoated2_, newMeasurementCoated1_);
                    }
                    else
                    {
                        // Without coatings, the normalized substrates are combined as measured.
                        tau_ = TauLambda(substrates[0], substrates[1], substrates[2]);
                        rho1_ = RhoOutLambda(substrates[0], substrates[1], substrates[2]);
                        rho_1_ = RhoInLambda(substrates[0], substrates[1], substrates[2]);

                        tauFloat31_ = TauLambda(substrates[2], substrates[1], substrates[0]);
                        rhoOutFloat31_ = RhoOutLambda(substrates[2], substrates[1], substrates[0]);
                        rhoInFloat31_ = RhoInLambda(substrates[2], substrates[1], substrates[0]);
                    }

                    // One list per gas space plus a last entry: [n2, n3] for the first space, [n4,
                    // n5] for the second, and [n6] for the design value. calculateUg's multi-space
                    // branch reads [j][0] and [j][1] for each space and [2][0].
                    correctEpsilonPerGasspacer = new List<List<double>>();
                    correctEpsilonPerGasspacer.Add(new List<double>());
                    correctEpsilonPerGasspacer[0].Add(epsilon_n2);
                    correctEpsilonPerGasspacer[0].Add(epsilon_n3);
                    correctEpsilonPerGasspacer.Add(new List<double>());
                    correctEpsilonPerGasspacer[1].Add(epsilon_n4);
                    correctEpsilonPerGasspacer[1].Add(epsilon_n5);
                    correctEpsilonPerGasspacer.Add(new List<double>());
                    correctEpsilonPerGasspacer[2].Add(epsilon_n6);

                    // Two gas spaces send calculateUg into its iterative branch, which also sets
                    // mHt12 and mHt23 for calculateQi.
                    calculateUg(gasMixtures, substrates, correctEpsilonPerGasspacer);

                    calculateTauUV(interpolateTauLambda(tau_));

                    calculateTauVRhoVoutRhoVin(tau_, rho1_, rho_1_);
                    calculateRhoVin(tauFloat31_, rhoOutFloat31_, rhoInFloat31_);
                    calculateRa(tau_);
                    calculateColorValuesWithReversedStack(interpolateDictIntDouble(tau_), interpolateDictIntDouble(rho1_), interpolateDictIntDouble(rho_1_), interpolateDictIntDouble(tauFloat31_), interpolateDictIntDouble(rhoOutFloat31_), interpolateDictIntDouble(rhoInFloat31_));

                    calculateTauERhoEoutRhoEin(tau_, rho1_, rho_1_);
                    calculateRhoEin(tauFloat31_, rhoOutFloat31_, rhoInFloat31_);

                    calculateAlphaE();
                    // Uses n6, the third pane's second face, and all three measurements.
                    // calculateQi also reads mHt12 and mHt23 set by calculateUg above.
                    calculateQi(epsilon_n6, newMeasurementCoated1_, newMeasurementCoated2_, newMeasurementCoated3_);

                    calculateG();

                    calculateSC();

                    exportSpectralValues(tau_, rho1_, rhoInFloat31_);
                    break;
            }

            // set alpha factor
            mResult.AlphaE = Math.Round((1 - Math.Round(mResult.TauE, 3) - Math.Round(mResult.RhoEout, 3)) * 100, 1);
            // The line above recomputes AlphaE from TauE and RhoEout rounded to three places and
            // scales it to percent. For example, TauE 0.6234 and RhoEout 0.2871 give 1 - 0.623 -
            // 0.287 = 0.09, shown as 9.0. The lines here turn fractions into percents with one
            // decimal; g 0.5437 becomes 54.4.
            mResult.g = Math.Round(mResult.g * 100, 1);
            mResult.qi = Math.Round(mResult.qi * 100, 1);
            mResult.RhoEin = Math.Round(mResult.RhoEin * 100, 1);
            mResult.RhoEout = Math.Round(mResult.RhoEout * 100, 1);
            mResult.RhoVin = Math.Round(mResult.RhoVin * 100, 1);
            mResult.RhoVout = Math.Round(mResult.RhoVout * 100, 1);
            mResult.TauE = Math.Round(mResult.TauE * 100, 1);
            mResult.TauUV = Math.Round(mResult.TauUV * 100, 1);
            mResult.TauV = Math.Round(mResult.TauV * 100, 1);
            // SC stays a ratio with two decimals and Ra an index with one; neither is scaled to
            // percent.
            mResult.SC = Math.Round(mResult.SC, 2);
            mResult.Ra = Math.Round(mResult.Ra, 1);

            // set rounded for protocol
            switch (mConstraints.Norm)
            {
                // Ug values round half away from zero, so 1.25 becomes 1.3 where the default
                // rounding would give 1.2. R and DesignR use the default to-even rounding at two
                // places.
                case Norm.EN410:
                    ((INormEN410Result)mResult).UgRounded = Math.Round(((INormEN410Result)mResult).Ug, 1, MidpointRounding.AwayFromZero);
                    ((INormEN410Result)mResult).DesignUgRounded = Math.Round(((INormEN410Result)mResult).DesignUg, 1, MidpointRounding.AwayFromZero);
                    break;
                case Norm.GOST:
                    ((INormGostResult)mResult).UgRounded = Math.Round(((INormGostResult)mResult).Ug, 1, MidpointRounding.AwayFromZero);
                    ((INormGostResult)mResult).DesignUgRounded = Math.Round(((INormGostResult)mResult).DesignUg, 1, MidpointRounding.AwayFromZero);
                    ((INormGostResult)mResult).Rrounded = Math.Round(((INormGostResult)mResult).R, 2);
                    ((INormGostResult)mResult).DesignRrounded = Math.Round(((INormGostResult)mResult).DesignR, 2);
                    break;
            }
            
            // generate Excel-file if chosen
            if (excelExport != null)
            {
                // Writes the file from mResult.SpectralValues, which exportSpectralValues filled.
                // A failure while writing propagates out of calculate after the writer has been
                // closed.
                generateExcel(excelExport.ProjectName, excelExport.CompanyName, excelExport.UserName, excelExport.FilePathName, mResult.SpectralValues);
            }

            // Resets the laminate state so the next call on this instance starts clean. mHt, mHt12
            // and mHt23 are not reset here: calculateUg overwrites mHt on every run, but mHt12 and
            // mHt23 only in its multi-space branch.
            this.mVSGs.Clear();
            this.mIsInnenLami = false;
            this.mVsgInnenLami = new Layer();
            this.mVsgInnenLamiFloat = null;

            return mResult;
        }

        /// <summary>
        /// Writes a workbook with a cover sheet and two spectral tables. The first holds every
        /// wavelength in spectralData. The second is coarser: 10 nm steps from 300 to 790, 50 nm
        /// steps from 800 to 2050 and 100 nm steps from 2100 to 2500, 81 rows when all exist.
        /// </summary>
        private void generateExcel(string projectName, string companyName, string userName, string excelFileName, Dictionary<int, TauRhoInRhoOut> spectralData) 
        {
            // Four parallel lists under fixed names; the same index in each list belongs to one
            // wavelength.
            Dictionary<string, List<double>> data1 = new Dictionary<string, List<double>>();
            data1["Lambda"] = new List<double>();
            data1["Tau"] = new List<double>();
            data1["Rho"] = new List<double>();
            data1["Rho'"] = new List<double>();
            // One entry per stored wavelength, in the dictionary's enumeration order.
            foreach (int item in spectralData.Keys)
            {
                data1["Lambda"].Add(item);
                data1["Tau"].Add(spectralData[item].Tau);
                data1["Rho"].Add(spectralData[item].RhoOut);
                data1["Rho'"].Add(spectralData[item].RhoIn);
            }

            Dictionary<string, List<double>> data2 = new Dictionary<string, List<double>>();
            data2["Lambda"] = new List<double>();
            data2["Tau"] = new List<double>();
            data2["Rho"] = new List<double>();
            data2["Rho'"] = new List<double>();
            
            // A wavelength absent from spectralData throws in this block. The empty catch ends the
            // second table at that point instead of failing the export, so the table can hold
            // fewer than 81 rows.
            try
            {
                for (int i = 300; i < 800; i += 10)
                {
                    data2["Lambda"].Add(i);
                    data2["Tau"].Add(spectralData[i].Tau);
                    data2["Rho"].Add(spectralData[i].RhoOut);
                    data2["Rho'"].Add(spectralData[i].RhoIn);
                }
                for (int i = 800; i < 2100; i += 50)
                {
                    data2["Lambda"].Add(i);
                    data2["Tau"].Add(spectralData[i].Tau);
                    data2["Rho"].Add(spectralData[i].RhoOut);
                    data2["Rho'"].Add(spectralData[i].RhoIn);
                }
                for (int i = 2100; i <= 2500; i += 100)
                {
                    data2["Lambda"].Add(i);
                    data2["Tau"].Add(spectralData[i].Tau);
                    data2["Rho"].Add(spectralData[i].RhoOut);
                    data2["Rho'"].Add(spectralData[i].RhoIn);
                }
            }
            catch (Exception)
            {
            }


            // creates text to describe glazing
            Dictionary<string, List<string>> coverSheetData = buildGlazingDescription();

            // save runs only if all three writes succeed; close runs in every case.
            ExcelWriter writer = new ExcelWriter(excelFileName);             
            try
            {
                writer.writeCoverSheet(coverSheetData, projectName, userName, companyName);
                writer.writeToWorksheet(data1, "300-2500nm, 10nm steps");
                writer.writeToWorksheet(data2, "300-2500nm, steps acc. to EN410");

                writer.save();
            }
            finally
            {
                writer.close();
            }
        }

        /// <summary>
        /// Builds the cover-sheet text: one key per pane ("Pane n") and per gas space ("Spacer n -
        /// thickness mm"), each with lines in stack order. A plain pane lists its left coating, its
        /// glass with thickness and its right coating. A computed laminate is expanded from mVSGs,
        /// and a gas space lists each component with a percentage above zero.
        /// </summary>
        private Dictionary<string, List<string>> buildGlazingDescription()
        {
            Dictionary<string, List<string>> glazingsPerPane = new Dictionary<string, List<string>>();
            int i = 0;
            int j = 0;
            foreach (IConfigurationElement item in mConfiguration)
            {
                if (item.GetType().Equals(typeof(Float)))
                {
                    i++;
                    string paneKey = "Pane " + i;
                    glazingsPerPane[paneKey] = new List<string>();
                    // "calcVSG" is the product name calulateVSG gives computed laminates, so this
                    // test tells a plain pane from a folded laminate.
                    if (!((Float)item).ProductName.Equals("calcVSG"))
                    {
                         if(((Float)item).LeftLayer != null)
                        {
                            string normalGlas = ((Float)item).LeftLayer.ProductName;
                            glazingsPerPane[paneKey].Add(normalGlas);
                        }
                        // Lines take the form name, eight spaces, then the thickness with " mm".
                        string normalGlas1 = ((Float)item).ProductName + "        " + ((Float)item).Thickness + " mm";
                        glazingsPerPane[paneKey].Add(normalGlas1);
                        if (((Float)item).RightLayer != null)
                        {
                            string normalGlas2 = ((Float)item).RightLayer.ProductName;
                            glazingsPerPane[paneKey].Add(normalGlas2);
                        }
                    }
                    else
                    {
                        // Position was set by prepareVSGs to the laminate's index in
                        // mConfiguration, the same key used in mVSGs.
                        foreach (IConfigurationElement innerItem in mVSGs[((Float)item).Position])
                        {
                            if (innerItem.GetType().Equals(typeof(Float)))
                            {
                                if (((Float)innerItem).LeftLayer != null)
                                {
                                    string floatWithCoating = ((Float)innerItem).LeftLayer.ProductName;
                                    glazingsPerPane[paneKey].Add(floatWithCoating);
                                }
                                string floatWithCoating2 = ((Float)innerItem).ProductName + "        " + ((Float)innerItem).Thickness + " mm";
                                glazingsPerPane[paneKey].Add(floatWithCoating2);
                                if (((Float)innerItem).RightLayer != null)
                                {
                                    string floatWithCoating3 = ((Float)innerItem).RightLayer.ProductName;
                                    glazingsPerPane[paneKey].Add(floatWithCoating3);
                                }
                            }
                            if (innerItem.GetType().Equals(typeof(Film)))
                            {
                                string filmc = ((Film)innerItem).ProductName + "        " + ((Film)innerItem).Thickness + " mm";
                                glazingsPerPane[paneKey].Add(filmc);
                            }
                        }
                    }
                }
                // The spacer key includes the gap thickness, so each key reads like "Spacer 1 - 16
                // mm".
                if (item.GetType().Equals(typeof(GasMixture)))
                {
                    j++;
                    string spacerKey = "Spacer " + j + " - " + ((GasMixture)item).Thickness + " mm";
                    glazingsPerPane[spacerKey] = new List<string>();
                    // Components at 0 % or below are left out of the list.
                    if (((GasMixture)item).Air.Percentage > 0)
                    {
                        string air = "" + ((GasMixture)item).Air.Percentage + " %    Air";
                        glazingsPerPane[spacerKey].Add(air);
                    }
                    if (((GasMixture)item).Argon.Percentage > 0)
                    {
                        string argon = "" + ((GasMixture)item).Argon.Percentage + " %    Argon";
                        glazingsPerPane[spacerKey].Add(argon);
                    }
                    if (((GasMixture)item).Crypton.Percentage > 0)
                    {
                        string crypton = "" + ((GasMixture)item).Crypton.Percentage + " %    Crypton";
                        glazingsPerPane[spacerKey].Add(crypton);
                    }
                    if (((GasMixture)item).SF6.Percentage > 0)
                    {
                        string sf6 = "" + ((GasMixture)item).SF6.Percentage + " %    SF6";
                        glazingsPerPane[spacerKey].Add(sf6);
                    }
                    if (((GasMixture)item).Xenon.Percentage > 0)
                    {
                        string xenon = "" + ((GasMixture)item).Xenon.Percentage + " %    Xenon";
                        glazingsPerPane[spacerKey].Add(xenon);
                    }
                }
            }
            return glazingsPerPane;
        }

        /// <summary>
        /// Applies a pane's measured coatings to its spectra, which arrive and leave through ref,
        /// and writes the corrected emissivities of the coated faces. Returns true when any coating
        /// branch ran. Plain panes use coatingCalculation: the layer measurement is compared with
        /// its uncoated reference float to isolate the coating, which is then placed on this pane's
        /// glass. The laminate pane flagged by mIsInnenLami takes the second branch, where inner
        /// coatings are handled against the laminate computed without them.
        /// </summary>
        private bool calculateFloatCoating(Float substrate, ref Dictionary<int, double> tauLambda, ref Dictionary<int, double> rhoOutLambda, ref Dictionary<int, double> rhoInLambda, double thickness, ref double correctedEpsilon1, ref double correctedEpsilon2)
        {
            bool calculatedCoating = false;

            Measurement originMeasurement1 = null;
            Measurement originMeasurement2 = null;
            Measurement thicknessMeasurement1 = null;
            Measurement thicknessMeasurement2 = null;

            Dictionary<int, double> temp;

            Measurement calcMeasurement = null;
            Measurement originMeasurement = null;
            Measurement thicknessMeasurement = null;
            Measurement floatMeasurement = null;

            // The laminate branch is taken only for the single Float that calulateVSG stored in
            // mVsgInnenLamiFloat, compared by reference.
            if (!mIsInnenLami || substrate != mVsgInnenLamiFloat)
            {
                // Coating on the left face only.
                if (substrate.LeftLayer != null && substrate.RightLayer == null)
                {
                    calculatedCoating = true;

                    // The coating's ReferenceFloat must hold a measurement of exactly the layer
                    // measurement's thickness; the last match wins. With no match,
                    // originMeasurement1 stays null and TauLambda below throws.
                    foreach (Measurement item in substrate.LeftLayer.Measurements[0].ReferenceFloat.FloatMeasurements)
                    {
                        if (item.Thickness.Equals(substrate.LeftLayer.Measurements[0].Thickness))
                        {
                            originMeasurement1 = item;
                        }
                    }
                    thicknessMeasurement1 = substrate.LeftLayer.Measurements[0];

                    // Passes the coated sample spectra, the uncoated reference spectra, the pane's
                    // current tau as the destination glass, and two thicknesses. Both thicknesses
                    // equal the pane's own here, so the glass's internal transmittance is used
                    // with exponent 1. The results overwrite the three dictionaries.
                    coatingCalculation(
                        normalizeData(TauLambda(thicknessMeasurement1)),
                        normalizeData(RhoOutLambda(thicknessMeasurement1)),
                        normalizeData(RhoInLambda(thicknessMeasurement1)),
                        normalizeData(TauLambda(originMeasurement1)),
                        normalizeData(RhoOutLambda(originMeasurement1)),
                        normalizeData(RhoInLambda(originMeasurement1)),
                        tauLambda, substrate.Thickness, thickness,
                        ref tauLambda, ref rhoOutLambda, ref rhoInLambda);

                    correctedEpsilon1 = correctEpsilon(substrate.LeftLayer.Measurements[0].Epsilon);
                }
                // Coating on the right face only. It runs through the same routine as a left
                // coating, then rhoOut and rhoIn are swapped so the result matches the pane's
                // orientation, and n2 gets the coating's emissivity.
                if (substrate.RightLayer != null && substrate.LeftLayer == null)
                {
                    calculatedCoating = true;

                    foreach (Measurement item in substrate.RightLayer.Measurements[0].ReferenceFloat.FloatMeasurements)
                    {
                        if (item.Thickness.Equals(substrate.RightLayer.Measurements[0].Thickness))
                        {
                            originMeasurement2 = item;
                        }
                    }
                    thicknessMeasurement2 = substrate.RightLayer.Measurements[0];

                    coatingCalculation(
                        normalizeData(TauLambda(thicknessMeasurement2)),
                        normalizeData(RhoOutLambda(thicknessMeasurement2)),
                        normalizeData(RhoInLambda(thicknessMeasurement2)),
                        normalizeData(TauLambda(originMeasurement2)),
                        normalizeData(RhoOutLambda(originMeasurement2)),
                        normalizeData(RhoInLambda(originMeasurement2)),
                        tauLambda, substrate.Thickness, thickness,
                        ref tauLambda, ref rhoOutLambda, ref rhoInLambda);

                    correctedEpsilon2 = correctEpsilon(substrate.RightLayer.Measurements[0].Epsilon);
                    temp = rhoOutLambda;
                    rhoOutLambda = rhoInLambda;
                    rhoInLambda = temp;
                }
                // Coatings on both faces use the two-layer overload, which isolates each coating
                // against its own reference and combines them around this pane's glass.
                if (substrate.LeftLayer != null && substrate.RightLayer != null)
                {
                    calculatedCoating = true;

                    foreach (Measurement item in substrate.LeftLayer.Measurements[0].ReferenceFloat.FloatMeasurements)
                    {
                        if (item.Thickness.Equals(substrate.LeftLayer.Measurements[0].Thickness))
                        {
                            originMeasurement1 = item;
                        }
                    }
                    thicknessMeasurement1 = substrate.LeftLayer.Measurements[0];

                    foreach (Measurement item in substrate.RightLayer.Measurements[0].ReferenceFloat.FloatMeasurements)
                    {
                        if (item.Thickness.Equals(substrate.RightLayer.Measurements[0].Thickness))
                        {
                            originMeasurement2 = item;
                        }
                    }
                    thicknessMeasurement2 = substrate.RightLayer.Measurements[0];

                    coatingCalculation(
                        normalizeData(TauLambda(thicknessMeasurement1)),
                        normalizeData(RhoOutLambda(thicknessMeasurement1)),
                        normalizeData(RhoInLambda(thicknessMeasurement1)),
                        normalizeData(TauLambda(originMeasurement1)),
                        normalizeData(RhoOutLambda(originMeasurement1)),
                        normalizeData(RhoInLambda(originMeasurement1)),
                        normalizeData(TauLambda(thicknessMeasurement2)),
                        normalizeData(RhoOutLambda(thicknessMeasurement2)),
                        normalizeData(RhoInLambda(thicknessMeasurement2)),
                        normalizeData(TauLambda(originMeasurement2)),
                        normalizeData(RhoOutLambda(originMeasurement2)),
                        normalizeData(RhoInLambda(originMeasurement2)),
                        tauLambda, substrate.Thickness, thickness,
                        ref tauLambda, ref rhoOutLambda, ref rhoInLambda);
                    correctedEpsilon1 = correctEpsilon(substrate.LeftLayer.Measurements[0].Epsilon);
                    correctedEpsilon2 = correctEpsilon(substrate.RightLayer.Measurements[0].Epsilon);
                }
            }
            else
            {
                // Laminate with an inner coating. calcMeasurement is the laminate computed without
                // that coating, stored by calulateVSG as the reference of mVsgInnenLami.
                calculatedCoating = true;

                calcMeasurement = mVsgInnenLami.Measurements[0].ReferenceFloat.FloatMeasurements[0];

                if (substrate.RightLayer != null)
                {
                    foreach (Measurement item in substrate.RightLayer.Measurements[0].ReferenceFloat.FloatMeasurements)
                    {
                        if (item.Thickness.Equals(substrate.RightLayer.Measurements[0].Thickness))
                        {
                            originMeasurement2 = item;
                        }
                    }
                    thicknessMeasurement2 = substrate.RightLayer.Measurements[0];
                }


                if (substrate.LeftLayer != null)
                {
                    foreach (Measurement item in substrate.LeftLayer.Measurements[0].ReferenceFloat.FloatMeasurements)
                    {
                        if (item.Thickness.Equals(substrate.LeftLayer.Measurements[0].Thickness))
                        {
                            originMeasurement1 = item;
                        }
                    }
                    thicknessMeasurement1 = substrate.LeftLayer.Measurements[0];
                }

                // FloatMeasurements[0] is the coated laminate spectrum added by calulateVSG;
                // floatPreparation only ever appends after it.
                floatMeasurement = substrate.FloatMeasurements[0];

                // helper1 and helper4 mark coatings on the laminate's outer faces, copied from its
                // glasses by calulateVSG. helper2 and helper3 mark the inner faces of the first
                // and second glass stored in mVSGs.
                bool helper1 = substrate.LeftLayer != null;     // f1 exists
                // Reads the laminate stored under this pane's position in mVSGs.
                bool helper2 = ((Float)mVSGs[substrate.Position][0]).RightLayer != null; // f2 exists
                bool helper3 = ((Float)mVSGs[substrate.Position][2]).LeftLayer != null; // f3 exists
                bool helper4 = substrate.RightLayer != null;    // f4 exists

                // Handles at most one outer coating. With none, thicknessMeasurement stays null
                // and nothing is recalculated; the spectra stay the laminate's own coated ones
                // while the method still returns true.
                if ((!helper1 || !helper4))
                {
                    thicknessMeasurement = helper1 ? thicknessMeasurement1 : helper4 ? thicknessMeasurement2 : null;
                    originMeasurement = helper1 ? originMeasurement1 : helper4 ? originMeasurement2 : null;

                    if (thicknessMeasurement != null)
                    {
                        // Isolates the outer coating against its glass and the laminate's coated
                        // side against the laminate without its inner coating, then joins the two.
                        // For a right-side coating the laminate reflectances are passed swapped,
                        // so the coated side is handled as the front; they are swapped back below.
                        coatingCalculationVSGwithInternalCoating(
                            normalizeData(TauLambda(originMeasurement)),
                            normalizeData(RhoOutLambda(thicknessMeasurement)),
                            normalizeData(RhoInLambda(thicknessMeasurement)),
                            normalizeData(TauLambda(thicknessMeasurement)),
                            normalizeData(TauLambda(calcMeasurement)),
                            normalizeData(helper1 ? RhoInLambda(floatMeasurement) : RhoOutLambda(floatMeasurement)),
                            normalizeData(helper1 ? RhoOutLambda(floatMeasurement) : RhoInLambda(floatMeasurement)),
                            normalizeData(TauLambda(floatMeasurement)),
                            ref tauLambda, ref rhoOutLambda, ref rhoInLambda);

                        // For a right coating, undoes the orientation swap and takes its
                        // emissivity for face 2 of this pane; a left coating gives face 1 instead.
                        if (helper4)
                        {
                            temp = rhoOutLambda;
                            rhoOutLambda = rhoInLambda;
                            rhoInLambda = temp;

                            correctedEpsilon2 = correctEpsilon(substrate.RightLayer.Measurements[0].Epsilon);
                        }                        
                        else if (helper1)
                            correctedEpsilon1 = correctEpsilon(substrate.LeftLayer.Measurements[0].Epsilon);
                    }
                }

                // Both outer faces coated. Which inner face carries a coating decides the sequence
                // of routines that follows.
                if (helper1)
                {
                    if (helper4)
                    {
                        generateCSV(tauLambda, rhoOutLambda, rhoInLambda);

                        // Inner coating on the second glass. The left outer coating is first
                        // joined with the coated laminate. The 12-input coatingCalculation then
                        // adds the right outer coating, with the previous result as the left layer
                        // measured against the laminate without inner coating. The swap afterwards
                        // restores orientation.
                        if (helper3)
                        {
                            coatingCalculationVSGwithInternalCoating(
                                normalizeData(TauLambda(originMeasurement1)),
                                normalizeData(RhoOutLambda(thicknessMeasurement1)),
                                normalizeData(RhoInLambda(thicknessMeasurement1)),
                                normalizeData(TauLambda(thicknessMeasurement1)),
                                normalizeData(TauLambda(calcMeasurement)),
                                normalizeData(RhoInLambda(floatMeasurement)),
                                normalizeData(RhoOutLambda(floatMeasurement)),
                                normalizeData(TauLambda(floatMeasurement)),
                                ref tauLambda, ref rhoOutLambda, ref rhoInLambda);

                            coatingCalculation(
                                 tauLambda, rhoOutLambda, rhoInLambda,  //result of last computation
                                 normalizeData(TauLambda(calcMeasurement)),
                                 normalizeData(RhoOutLambda(calcMeasurement)),
                                 normalizeData(RhoInLambda(calcMeasurement)),
                                 normalizeData(TauLambda(thicknessMeasurement2)),
                                 normalizeData(RhoOutLambda(thicknessMeasurement2)),
                                 normalizeData(RhoInLambda(thicknessMeasurement2)),
                                 normalizeData(TauLambda(originMeasurement2)),
                                 normalizeData(RhoOutLambda(originMeasurement2)),
                                 normalizeData(RhoInLambda(originMeasurement2)),
                                 tauLambda, substrate.Thickness, thickness,
                                 ref tauLambda, ref rhoOutLambda, ref rhoInLambda);

                            temp = rhoOutLambda;
                            rhoOutLambda = rhoInLambda;
                            rhoInLambda = temp;
                        }
                        
                        // Inner coating on the first glass. The right outer coating is joined with
                        // the coated laminate first and the result is swapped; then the left
                        // coating is added with that result as the right-hand layer. If both inner
                        // faces are coated, both blocks run in turn on the same dictionaries.
                        if (helper2)
                        {
                            coatingCalculationVSGwithInternalCoating(
                                normalizeData(TauLambda(originMeasurement2)),
                                normalizeData(RhoOutLambda(thicknessMeasurement2)),
                                normalizeData(RhoInLambda(thicknessMeasurement2)),
                                normalizeData(TauLambda(thicknessMeasurement2)),
                                normalizeData(TauLambda(calcMeasurement)),
                                normalizeData(RhoInLambda(floatMeasurement)),
                                normalizeData(RhoOutLambda(floatMeasurement)),
                                normalizeData(TauLambda(floatMeasurement)),
                                ref tauLambda, ref rhoOutLambda, ref rhoInLambda);

                            temp = rhoOutLambda;
                            rhoOutLambda = rhoInLambda;
                            rhoInLambda = temp;

                            coatingCalculation(
                                 normalizeData(TauLambda(thicknessMeasurement1)),
                                 normalizeData(RhoOutLambda(thicknessMeasurement1)),
                                 normalizeData(RhoInLambda(thicknessMeasurement1)),
                                 normalizeData(TauLambda(originMeasurement1)),
                                 normalizeData(RhoOutLambda(originMeasurement1)),
                                 normalizeData(RhoInLambda(originMeasurement1)),
                                 tauLambda, // previous caluclation
                                 rhoOutLambda, // previous caluclation,
                                 rhoInLambda, // previous caluclation,
                                 normalizeData(TauLambda(calcMeasurement)),
                                 normalizeData(RhoOutLambda(calcMeasurement)),
                                 normalizeData(RhoInLambda(calcMeasurement)),
                                 tauLambda, substrate.Thickness, thickness,
                                 ref tauLambda, ref rhoOutLambda, ref rhoInLambda);
                        }
                        
                        // Both outer emissivities are taken, whichever inner-coating block ran.
                        correctedEpsilon1 = correctEpsilon(substrate.LeftLayer.Measurements[0].Epsilon);
                        correctedEpsilon2 = correctEpsilon(substrate.RightLayer.Measurements[0].Epsilon);
                    }
                }
            }
            return calculatedCoating;
        }

        /// <summary>
        /// Formats the three spectra as semicolon-separated text: a header plus 221 rows from 300
        /// to 2500 nm in 10 nm steps. A wavelength absent from any of the dictionaries throws
        /// KeyNotFoundException.
        /// </summary>
        private string generateCSV(Dictionary<int, double> tauLambda, Dictionary<int, double> rhoOutLambda, Dictionary<int, double> rhoInLambda)
        {
            string result = "tau;rho;rho'\n";
            int startLambda = 300;
            int endLambda = 2500;
            int stepWidth = 10;
            for (int i = startLambda; i <= endLambda; i += stepWidth)
            {
                result += tauLambda[i] + ";" + rhoOutLambda[i] + ";" + rhoInLambda[i] + "\n";
            }

            return result;
        }

        /// <summary>
        /// Copies the spectra into mResult.SpectralValues at each 10 nm wavelength from 300 to 2500
        /// that is present in all three dictionaries; other wavelengths get no entry.
        /// </summary>
        private void exportSpectralValues(Dictionary<int, double> tauLambda, Dictionary<int, double> rhoOutLambda, Dictionary<int, double> rhoInLambda)
        {
            int startLambda = 300;
            int endLambda = 2500;
            int stepWidth = 10;
            for (int i = startLambda; i <= endLambda; i += stepWidth)
            {
                if (tauLambda.ContainsKey(i) && rhoOutLambda.ContainsKey(i) && rhoInLambda.ContainsKey(i))
                {
                    TauRhoInRhoOut temp = new TauRhoInRhoOut();
                    temp.Tau = 0;
                    temp.RhoOut = 0;
                    temp.RhoIn = 0;
                    
                    try { temp.Tau = tauLambda[i]; }
                    catch (Exception) { }
                    try { temp.RhoOut = rhoOutLambda[i]; }
                    catch (Exception) { }
                    try { temp.RhoIn = rhoInLambda[i]; }
                    catch (Exception) { }
                    mResult.SpectralValues[i] = temp;
                }
            }
        }

        /// <summary>
        /// Smooths a 10 nm spectrum in place. Points outside 0 to 1, and points just after a sharp
        /// change of slope, are flagged. Each run of flagged points is replaced by a straight line
        /// between the good points around it, and negatives are finally set to 0. An absent
        /// wavelength from 300 to 2500 throws inside the try, and the empty catch leaves the data
        /// as far as it was processed.
        /// </summary>
        private void filterLambdaDataArray10nmSteps(ref Dictionary<int, double> lambdaDataArray)
        {
            Dictionary<int, double> delta_wavelength = new Dictionary<int, double>();
            Dictionary<int, double> delta2_wavelength = new Dictionary<int, double>();
            Dictionary<int, bool> statusFlags = new Dictionary<int, bool>();
            int firstPosition = 300;
            int lastPosition = 2500;
            int stepSize = 10;

            try
            {
                for (int i = firstPosition; i < lastPosition; i += stepSize)
                {
                    // Slope per step for 300 to 2490, which reads up to 2500. Flags exist for
                    // these points but not for 2500.
                    delta_wavelength[i] = Math.Abs(lambdaDataArray[i + stepSize] - lambdaDataArray[i]);
                    // searching not allowed values
                    statusFlags[i] = lambdaDataArray[i] > 1.0 || lambdaDataArray[i] < 0.0;
                }

                // searching curve
                for (int i = firstPosition; i < lastPosition - stepSize; i += stepSize)
                {
                    // Curvature test. With 0.5, 0.5 and 0.9 at 300, 310 and 320, the steps are 0
                    // and 0.4, so the change at 300 is 0.4 ≥ 0.2 and point 310, one step on, is
                    // flagged.
                    delta2_wavelength[i] = Math.Abs(delta_wavelength[i + stepSize] - delta_wavelength[i]);
                    statusFlags[i + stepSize] = delta2_wavelength[i] >= 0.2 || statusFlags[i + stepSize];
                }

                // A flagged first point is set to 0 and cleared so it can anchor the first
                // interpolated run. Likewise, a flagged 2490 forces 2500 to 0 as the closing
                // anchor.
                if (statusFlags[firstPosition])
                {
                    statusFlags[firstPosition] = false;
                    lambdaDataArray[firstPosition] = 0;
                }
                if (statusFlags[lastPosition - stepSize])
                {
                    lambdaDataArray[lastPosition] = 0;
                }
                // start keeps the last good point and lastState is true while the walk is on good
                // points. The loop's last index is 2480.
                int start = firstPosition;
                int end = firstPosition;
                bool lastState = true;

                for (int i = firstPosition; i < lastPosition - stepSize; i += stepSize)
                {
                    if (lastState)
                    {
                        start = !statusFlags[i] ? i : start;
                        lastState = !statusFlags[i];
                    }
                    else
                    {
                        // is there a good segment
                        if (!statusFlags[i] && !statusFlags[i + stepSize])
                        {
                            // Two good points in a row close a run. With 340 good, 350 and 360
                            // flagged, and 370 and 380 good, the line from 340 to 370 rewrites 350
                            // and 360.
                            end = i;
                            interpolateSegment(start, end, ref lambdaDataArray);

                            lastState = true;
                        }
                        // At the last loop point, 2480, a run that is still open and flagged there
                        // is closed at 2500.
                        if (i == lastPosition - 2 * stepSize)
                        {
                            if (statusFlags[i])
                            {
                                end = lastPosition;
                                interpolateSegment(start, end, ref lambdaDataArray);
                            }
                        }
                    }
                }
                // A final pass sets negatives to 0 over 300 to 2500, including the end point.
                for (int i = firstPosition; i <= lastPosition; i += stepSize)
                {
                    lambdaDataArray[i] = lambdaDataArray[i] < 0 ? 0 : lambdaDataArray[i];
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rewrites the points strictly between start and end on a straight line. For example, 0.3
        /// at 340 and 0.6 at 370 give a step of 0.3 / 3 = 0.1, so 350 becomes 0.4 and 360 becomes
        /// 0.5. Each point builds on the one before, so the writes must go in ascending order.
        /// </summary>
        private void interpolateSegment(int start, int end, ref Dictionary<int, double> lambdaDataArray)
        {
            int stepSize = 10;
            double delta_wavelength = (lambdaDataArray[end] - lambdaDataArray[start]) / ((end - start) / stepSize);
            for (int i = start + stepSize; i < end; i += stepSize)
            {
                lambdaDataArray[i] = lambdaDataArray[i - stepSize] + delta_wavelength;
            }
        }

        /// <summary>
        /// Finds runs of glass, film, glass and replaces each run in the list passed in by one
        /// computed Float from calulateVSG. A further film and glass after a laminate extend the
        /// same run: the computed Float stays in float1 and only the new film and glass join
        /// vsgElements. The run ends at the next element that is not a film. Its elements are then
        /// removed, the computed Float is inserted at the index of the run's first element, and the
        /// replaced elements are stored in mVSGs under that index.
        /// </summary>
        void prepareVSGs(List<IConfigurationElement> configuration)
        {
            // The loop walks this copy so it can remove from and insert into the list passed in
            // without disturbing the enumeration.
            List<IConfigurationElement> configurationCopy = new List<IConfigurationElement>();
            configuration.ForEach(item => configurationCopy.Add(item));                

            List<IConfigurationElement> vsgElements = new List<IConfigurationElement>();
            Float float1 = null;
            Float float2 = null;
            Film film = null;
            bool fitlayerFloat = false;
            foreach (IConfigurationElement item in configurationCopy)
            {
                // First state: waiting for a glass; any other element is skipped.
                if (float1 == null)
                {                    
                    if (item.GetType() == typeof(Float))
                        float1 = (Float)item;                    
                    continue;
                }
                else if (film == null)
                {
                    // Second state: a glass is held, and a film starts a laminate.
                    if (item.GetType() == typeof(Film))
                    {
                        film = (Film)item;
                        continue;
                    }
                    else if (fitlayerFloat)
                    {
                        // calculate and clear
                        int vsgIndex = configuration.FindIndex(x => x.Equals(vsgElements[0]));
                        // FindIndex uses Equals on the run's first element. Earlier laminates are
                        // already folded, so the index refers to the list as it is now. The
                        // element that ended the run is not examined again as a new glass.
                        vsgElements.ForEach(z => configuration.Remove(z));

                        // Position ties the computed pane to its mVSGs entry, which
                        // calculateFloatCoating and buildGlazingDescription read later.
                        float1.Position = vsgIndex;
                        configuration.Insert(vsgIndex, float1);
                        // safe vsg to vsg dictionary
                        mVSGs[vsgIndex] = new List<IConfigurationElement>();
                        vsgElements.ForEach(y => mVSGs[vsgIndex].Add(y));
                        vsgElements.Clear();

                        float1 = null;
                        fitlayerFloat = false;
                        continue;
                    }
                    else
                    {
                        // A glass followed by anything but a film is not a laminate, and the
                        // current element is not itself taken as the next glass.
                        float1 = null;
                        continue;
                    }
                }
                else if (float2 == null)
                {
                    // Third state: glass and film are held, so the next element must be a glass;
                    // anything else throws and stops the calculation.
                    if (item.GetType() == typeof(Float))
                    {
                        float2 = (Float)item;
                        // When a laminate is being extended, float1 is the computed Float and is
                        // not added, so index 0 of vsgElements keeps the run's first glass.
                        if (!fitlayerFloat)
                        {
                            vsgElements.Add(float1);
                        }
                        vsgElements.Add(film);
                        vsgElements.Add(float2);

                        // calulateVSG reads indices 0, 1 and 2 of vsgElements for spectra and sums
                        // the thickness of all of them.
                        float1 = calulateVSG(vsgElements);
                        film = null;
                        float2 = null;
                        fitlayerFloat = true;
                        continue;
                    }
                    else
                        throw new Exception("Fehler beim Erkennen von VSGs in der Konfiguration! \n Fehlendes zweites Glas.");
                }
                else
                {
                    throw new Exception("Fehler beim Erkennen von VSGs in der Konfiguration! \n Teilglas fertig aber nicht berechnet.");
                }
            }
            // A run still open at the end of the list is folded here, the same way as inside the
            // loop.
            if (vsgElements.Count > 0)
            {
                int vsgIndex = configuration.FindIndex(x => x.Equals(vsgElements[0]));
                vsgElements.ForEach(z => configuration.Remove(z));

                float1.Position = vsgIndex;
                configuration.Insert(vsgIndex, float1);
                // safe vsg to vsg dictionary
                mVSGs[vsgIndex] = new List<IConfigurationElement>();
                vsgElements.ForEach(y => mVSGs[vsgIndex].Add(y));                
            }
        }

        /// <summary>
        /// Builds one Float for a laminate. Its thickness is the sum of all elements, and its
        /// spectra come from calculateVSG using the two glasses' measurements, the film
        /// transmittance at the film's exact thickness and any coating on face 2 or 3. The outer
        /// coatings are copied onto it. When an inner and an outer coating both exist, it also
        /// computes the laminate without the inner coating and records both in the inner-laminate
        /// fields for calculateFloatCoating.
        /// </summary>
        private Float calulateVSG(List<IConfigurationElement> vsgElements)
        {
            Float resultVsgElement = new Float();

            double thickness = 0;
            string manufacturer = "calcCoreIntern";
            string product = "calcVSG";
            string category = "temp";

            bool coatingPosition2 = false;
            bool coatingPosition3 = false;

            foreach (IConfigurationElement item in vsgElements)
            {
                thickness += item.Thickness; // get thickness of vsg 
            }
            List<Float> laminateFloats = new List<Float>();
            laminateFloats.Add((Float)vsgElements[0]);
            laminateFloats.Add((Float)vsgElements[2]);
            // Makes sure each glass has a measurement at its exact thickness before the lookups
            // below; this appends to the shared Float objects.
            floatPreparation(laminateFloats);

            Measurement fMeasurement1Origin = null;
            foreach (Measurement item in ((Float)vsgElements[0]).FloatMeasurements)
            {
                if (item.Thickness.Equals(((Float)vsgElements[0]).Thickness))
                {
                    fMeasurement1Origin = item;
                }
            }

            Measurement fMeasurement3Origin = null;
            foreach (Measurement item in ((Float)vsgElements[2]).FloatMeasurements)
            {
                if (item.Thickness.Equals(((Float)vsgElements[2]).Thickness))
                {
                    fMeasurement3Origin = item;
                }
            }

            // Spectra of the first glass at its exact thickness, on its measured grid without
            // normalizeData.
            Dictionary<int, double> tauF1 = TauLambda(fMeasurement1Origin);
            Dictionary<int, double> rhoOutF1 = RhoOutLambda(fMeasurement1Origin);
            Dictionary<int, double> rhoInF1 = RhoInLambda(fMeasurement1Origin);

            // get additional coating value for glas with Coating!!
            Dictionary<string, Dictionary<int, double>> c_1 = null;
            // Coating on face 2, the first glass's right layer; its measured spectra go to
            // calculateVSG. A layer without measurements throws.
            if (((Float)vsgElements[0]).RightLayer != null)
            {
                coatingPosition2 = true;
                if (((Float)vsgElements[0]).RightLayer.Measurements.Count == 0)
                {
                    throw new Exception("no coating on film");
                }

                c_1 = new Dictionary<string, Dictionary<int, double>>();
                c_1["tc"] = TauLambda(((Float)vsgElements[0]).RightLayer.Measurements[0]);
                c_1["r1"] = RhoOutLambda(((Float)vsgElements[0]).RightLayer.Measurements[0]);
                c_1["r2"] = RhoInLambda(((Float)vsgElements[0]).RightLayer.Measurements[0]);
            }

            Dictionary<int, double> tauF3 = TauLambda(fMeasurement3Origin);
            Dictionary<int, double> rhoOutF3 = RhoOutLambda(fMeasurement3Origin);
            Dictionary<int, double> rhoInF3 = RhoInLambda(fMeasurement3Origin);                    

            // get additional coating value for glas with Coating!!
            Dictionary<string, Dictionary<int, double>> c_3 = null;
            // Coating on face 3, the second glass's left layer, handled the same way.
            if (((Float)vsgElements[2]).LeftLayer != null)
            {
                coatingPosition3 = true;
                if (((Float)vsgElements[2]).LeftLayer.Measurements.Count == 0)
                {
                    throw new Exception("no coating on film");
                }

                c_3 = new Dictionary<string, Dictionary<int, double>>();
                c_3["tc"] = TauLambda(((Float)vsgElements[2]).LeftLayer.Measurements[0]);
                c_3["r1"] = RhoOutLambda(((Float)vsgElements[2]).LeftLayer.Measurements[0]);
                c_3["r2"] = RhoInLambda(((Float)vsgElements[2]).LeftLayer.Measurements[0]);
            }

            // Film transmittance at exactly the film's thickness. With no match the dictionary
            // stays empty; calculateVSG then skips every wavelength, and the laminate ends up with
            // no spectral points.
            Dictionary<int, double> tauFilm = new Dictionary<int, double>();
            foreach (Measurement item in ((Film)vsgElements[1]).FilmMeasurements)
            {
                if (((Film)vsgElements[1]).Thickness == item.Thickness)
                {
                    tauFilm = TauLambda(item);
                }
            }
            // calculate vsg spectral values
            Dictionary<string, Dictionary<int, double>> calc = calculateVSG(tauF1, rhoOutF1, rhoInF1, tauF3, rhoOutF3, rhoInF3, tauFilm, coatingPosition2 ? c_1["r1"] : null, coatingPosition2 ? c_1["r2"] : null, coatingPosition2 ? c_1["tc"] : null, coatingPosition3 ? c_3["r1"] : null, coatingPosition3 ? c_3["r2"] : null, coatingPosition3 ? c_3["tc"] : null, coatingPosition2, coatingPosition3);

            // calculate vsg spectral values without the inner coating
            Dictionary<string, Dictionary<int, double>> calcWithoutCoating = null;
            // The variant without the inner coating is needed only when an outer coating also
            // exists, because only then does calculateFloatCoating isolate the outer coating
            // against the laminate.
            if (coatingPosition2 || coatingPosition3)
            {
                if (((Float)vsgElements[0]).LeftLayer != null || ((Float)vsgElements[2]).RightLayer != null)
                {
                    calcWithoutCoating = calculateVSG(tauF1, rhoOutF1, rhoInF1, tauF3, rhoOutF3, rhoInF3, tauFilm, null, null, null, null, null, null, false, false);
                }
            }

            Dictionary<int, double> tauTDictionary = calc["tauT"];
            Dictionary<int, double> rho1TDictionary = calc["rhoT"];
            Dictionary<int, double> rho_1TDictionary = calc["rho_T"];

            // The laminate measurement is built from the coated result, with keys taken from tauT.
            Measurement vsgMeasurement = new Measurement(thickness);
            foreach (int item in tauTDictionary.Keys)
            {
                vsgMeasurement.MeasurementItems.Add(new MeasurementItem(item, tauTDictionary[item], rho1TDictionary[item], rho_1TDictionary[item]));
            }

            resultVsgElement.Thickness = thickness;
            resultVsgElement.ManufacturerName = manufacturer;
            resultVsgElement.ProductName = product;
            resultVsgElement.Category = category;

            resultVsgElement.AddFloatMeasurement(vsgMeasurement);

            // The outer coatings carry over, so this pane is treated like any coated Float later
            // on.
            resultVsgElement.LeftLayer = ((Float)vsgElements[0]).LeftLayer;
            resultVsgElement.RightLayer = ((Float)vsgElements[2]).RightLayer;

            Dictionary<int, double> tauTDictionary_ = null;
            Dictionary<int, double> rho1TDictionary_ = null;
            Dictionary<int, double> rho_1TDictionary_ = null;
            // calculate innenlami in vsg
            if (calcWithoutCoating != null)
            {
                // Records the laminate for calculateFloatCoating: the layer's measurement holds
                // the coated spectrum and its ReferenceFloat holds the spectrum without the inner
                // coating, both at the laminate's thickness.
                mIsInnenLami = true;
                mVsgInnenLamiFloat = resultVsgElement;
                mVsgInnenLami.ManufacturerName = manufacturer;
                mVsgInnenLami.ProductName = "svgDummyLayer";
                mVsgInnenLami.Category = category;

                tauTDictionary_ = calcWithoutCoating["tauT"];
                rho1TDictionary_ = calcWithoutCoating["rhoT"];
                rho_1TDictionary_ = calcWithoutCoating["rho_T"];

                Measurement coatedMeasurement = new Measurement(thickness);
                coatedMeasurement.ReferenceFloat = new Float();

                Measurement uncoatedMeasurement = new Measurement(thickness);

                foreach (int item in tauTDictionary_.Keys)
                {
                    // Both measurements take their keys from the result without the inner coating,
                    // so the coated dictionaries must contain the same wavelengths.
                    coatedMeasurement.MeasurementItems.Add(new MeasurementItem(item, tauTDictionary[item], rho1TDictionary[item], rho_1TDictionary[item]));
                    uncoatedMeasurement.MeasurementItems.Add(new MeasurementItem(item, tauTDictionary_[item], rho1TDictionary_[item], rho_1TDictionary_[item]));
                }
                mVsgInnenLami.AddLayerMeasurement(coatedMeasurement);
                coatedMeasurement.ReferenceFloat.AddFloatMeasurement(uncoatedMeasurement);
            }
            return resultVsgElement;
        }

        /// <summary>
        /// Converts an emissivity with a cubic polynomial. For example, 0.89 gives 1.0579 - 0.3934
        /// + 0.1729 ≈ 0.8374, the default for uncoated faces, and 0.05 gives about 0.0582.
        /// </summary>
        private double correctEpsilon(double normalEpsilon)
        {
            return 1.1887 * normalEpsilon - 0.4967 * Math.Pow(normalEpsilon, 2) + 0.2452 * Math.Pow(normalEpsilon, 3);
        }

        /// <summary>
        /// For each pane without a measurement at its exact thickness, appends one converted from
        /// the nearest thickness. A second call on the same Float finds the appended measurement
        /// and adds nothing.
        /// </summary>
        private void floatPreparation(List<Float> floats)
        {
            Measurement measurement;
            foreach (Float current in floats)
            {
                // get thickness measurement
                measurement = matchThickness(current.FloatMeasurements, current.Thickness);
                // if thickness was new computed add it to measurement list
                if (measurement != null)
                {
                    current.FloatMeasurements.Add(measurement);
                }
            }
        }

        /// <summary>
        /// Returns null when a measurement at exactly the given thickness exists; otherwise it
        /// converts the nearest one. On a tie the first measurement met is kept, since only a
        /// strictly smaller deviation replaces it; among exact matches the last wins. For example,
        /// with 4 mm and 6 mm stored and 5 mm wanted, both are 1 mm off, so the 4 mm measurement is
        /// converted. An empty list leaves no measurement, and the conversion call throws.
        /// </summary>
        private Measurement matchThickness(List<Measurement> measurements, double thickness)
        {
            double lastDeviation = double.PositiveInfinity;
            Measurement rightAmountMeasurement = null;

            foreach (Measurement item in measurements)
            {
                if (Math.Abs(thickness - item.Thickness) < lastDeviation)
                {
                    lastDeviation = Math.Abs(thickness - item.Thickness);
                    rightAmountMeasurement = item;
                }
                else if (Math.Abs(thickness - item.Thickness).Equals(0.0))
                {
                    lastDeviation = 0.0;
                    rightAmountMeasurement = item;
                }
            }
            // lastDeviation is never negative, so this test is true exactly when no measurement
            // matched the thickness.
            if (Math.Abs(lastDeviation) > 0)
            {
                return thicknessConversion(
                    TauLambda(rightAmountMeasurement),
                    RhoOutLambda(rightAmountMeasurement),
                    RhoInLambda(rightAmountMeasurement),
                    rightAmountMeasurement.Thickness,
                    thickness);
            }
            return null;
        }

        /// <summary>
        /// Weighted means over 380 to 780 nm in 10 nm steps (41 points) using the D table. The
        /// values are added to what mResult already holds, so this must run once on a fresh result.
        /// </summary>
        private void calculateTauVRhoVoutRhoVin(Dictionary<int, double> tauLambda, Dictionary<int, double> rhoOutLambda, Dictionary<int, double> rhoInLambda)
        {
            int firstLambda = 380;
            int lastLambda = 780;
            int deltaLambda = 10;
            double deltaLambdaSum = 0;

            for (int i = firstLambda; i <= lastLambda; i += deltaLambda)
            {
                // D is summed before the presence test, so every step's weight enters the divisor,
                // including wavelengths where a spectrum has no value.
                deltaLambdaSum += mReferenceValues.GetD_lambdaItemFromLambda(i).D;
                if (tauLambda.ContainsKey(i) && rhoOutLambda.ContainsKey(i) && rhoInLambda.ContainsKey(i))
                {
                    try
                    {
                        mResult.TauV += tauLambda[i] * mReferenceValues.GetD_lambdaItemFromLambda(i).D;
                        mResult.RhoVout += rhoOutLambda[i] * mReferenceValues.GetD_lambdaItemFromLambda(i).D;
                        mResult.RhoVin += rhoInLambda[i] * mReferenceValues.GetD_lambdaItemFromLambda(i).D;
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            mResult.TauV /= deltaLambdaSum;
            mResult.RhoVout /= deltaLambdaSum;
            mResult.RhoVin /= deltaLambdaSum;
        }

        /// <summary>
        /// Resets RhoVin and recomputes it from rhoInLambda alone; the divisor again sums every
        /// step's D weight.
        /// </summary>
        private void calculateRhoVin(Dictionary<int, double> tauLambda, Dictionary<int, double> rhoOutLambda, Dictionary<int, double> rhoInLambda)
        {
            int firstLambda = 380;
            int lastLambda = 780;
            int deltaLambda = 10;
            double deltaLambdaSum = 0;
            mResult.RhoVin = 0;

            for (int i = firstLambda; i <= lastLambda; i += deltaLambda)
            {
                deltaLambdaSum += mReferenceValues.GetD_lambdaItemFromLambda(i).D;
                if (rhoInLambda.ContainsKey(i))
                {
                    try
                    {
                        mResult.RhoVin += rhoInLambda[i] * mReferenceValues.GetD_lambdaItemFromLambda(i).D;
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            mResult.RhoVin /= deltaLambdaSum;
        }

        #region spectralFunctions
        /// <summary>
        /// The single-measurement extractors map wavelength to Tau, Rho (outside reflectance) or
        /// Rho_ (inside reflectance). A repeated wavelength keeps its last value, and a null
        /// measurement throws.
        /// </summary>
        private Dictionary<int, double> TauLambda(Measurement substrate)
        {
            Dictionary<int, double> tauLambda = new Dictionary<int, double>();
            foreach (MeasurementItem item in substrate.MeasurementItems)
            {
                tauLambda[item.Lambda] = item.Tau;
            }
            return tauLambda;
        }

        /// <summary>
        /// Outside reflectance, read from each item's Rho field.
        /// </summary>
        private Dictionary<int, double> RhoOutLambda(Measurement substrate)
        {
            Dictionary<int, double> rhoOutLambda = new Dictionary<int, double>();
            foreach (MeasurementItem item in substrate.MeasurementItems)
            {
                rhoOutLambda[item.Lambda] = item.Rho;
            }
            return rhoOutLambda;
        }

        /// <summary>
        /// Inside reflectance, read from each item's Rho_ field.
        /// </summary>
        private Dictionary<int, double> RhoInLambda(Measurement substrate)
        {
            Dictionary<int, double> rhoInLambda = new Dictionary<int, double>();
            foreach (MeasurementItem item in substrate.MeasurementItems)
            {
                rhoInLambda[item.Lambda] = item.Rho_;
            }
            return rhoInLambda;
        }

        /// <summary>
        /// Two panes in series: tau = t1·t2 / (1 - r1'·r2), where the divisor accounts for repeated
        /// reflection between them. For example, t 0.9 and r 0.08 on both panes give 0.81 / 0.9936
        /// ≈ 0.815. Only wavelengths present in both measurements appear, found by a nested scan
        /// over all items.
        /// </summary>
        private Dictionary<int, double> TauLambda(Measurement substrate1, Measurement substrate2)
        {
            Dictionary<int, double> tauLambda = new Dictionary<int, double>();
            foreach (MeasurementItem item1 in substrate1.MeasurementItems)
            {
                foreach (MeasurementItem item2 in substrate2.MeasurementItems)
                {
                    if (item1.Lambda == item2.Lambda)
                    {
                        tauLambda[item1.Lambda] = item1.Tau * item2.Tau / (1 - item1.Rho_ * item2.Rho);
                    }
                }
            }
            return tauLambda;
        }

        /// <summary>
        /// rhoOut = r1 + t1²·r2 / (1 - r1'·r2). With the same values this gives 0.08 + 0.81·0.08 /
        /// 0.9936 ≈ 0.145.
        /// </summary>
        private Dictionary<int, double> RhoOutLambda(Measurement substrate1, Measurement substrate2)
        {
            Dictionary<int, double> rhoOutLambda = new Dictionary<int, double>();
            foreach (MeasurementItem item1 in substrate1.MeasurementItems)
            {
                foreach (MeasurementItem item2 in substrate2.MeasurementItems)
                {
                    if (item1.Lambda == item2.Lambda)
                    {
                        rhoOutLambda[item1.Lambda] = item1.Rho + Math.Pow(item1.Tau, 2) * item2.Rho / (1 - item1.Rho_ * item2.Rho);
                    }
                }
            }
            return rhoOutLambda;
        }

        /// <summary>
        /// rhoIn = r1' + t1²·r2' / (1 - r1·r2'), using only the first measurement's transmittance.
        /// calculate takes the stack's inside reflectance from the reverse-order call.
        /// </summary>
        private Dictionary<int, double> RhoInLambda(Measurement substrate1, Measurement substrate2)
        {
            Dictionary<int, double> rhoInLambda = new Dictionary<int, double>();
            foreach (MeasurementItem item1 in substrate1.MeasurementItems)
            {
                foreach (MeasurementItem item2 in substrate2.MeasurementItems)
                {
                    if (item1.Lambda == item2.Lambda)
                    {
                        rhoInLambda[item1.Lambda] = item1.Rho_ + item1.Tau * item1.Tau * item2.Rho_ / (1 - item1.Rho * item2.Rho_);
                    }
                }
            }
            return rhoInLambda;
        }

        /// <summary>
        /// Three panes: t1·t2·t3 divided by (1 - r1'·r2)(1 - r2'·r3) - t2²·r1'·r3. A wavelength
        /// must be present in all three measurements to appear.
        /// </summary>
        private Dictionary<int, double> TauLambda(Measurement substrate1, Measurement substrate2, Measurement substrate3)
        {
            Dictionary<int, double> tauLambda = new Dictionary<int, double>();
            foreach (MeasurementItem item in substrate1.MeasurementItems)
            {
                foreach (MeasurementItem item1 in substrate2.MeasurementItems)
                {
                    if (item.Lambda == item1.Lambda)
                    {
                        foreach (MeasurementItem item2 in substrate3.MeasurementItems)
                        {
                            if (item1.Lambda == item2.Lambda)
                            {
                                tauLambda[item.Lambda] = item.Tau * item1.Tau * item2.Tau / ((1 - item.Rho_ * item1.Rho) * (1 - item1.Rho_ * item2.Rho) - item1.Tau * item1.Tau * item.Rho_ * item2.Rho);

                            }
                        }
                    }
                }
            }
            return tauLambda;
        }

        /// <summary>
        /// rhoOut of three panes: the front reflectance plus the light returned by the second and
        /// third pane. Unlike the transmittance, the gap factors are taken as absolute values here.
        /// </summary>
        private Dictionary<int, double> RhoOutLambda(Measurement substrate1, Measurement substrate2, Measurement substrate3)
        {
            Dictionary<int, double> rho1Lambda = new Dictionary<int, double>();
            foreach (MeasurementItem item in substrate1.MeasurementItems)
            {
                foreach (MeasurementItem item1 in substrate2.MeasurementItems)
                {
                    if (item.Lambda == item1.Lambda)
                    {
                        foreach (MeasurementItem item2 in substrate3.MeasurementItems)
                        {
                            if (item1.Lambda == item2.Lambda)
                            {
                                rho1Lambda[item.Lambda] = item.Rho + (Math.Pow(item.Tau, 2) * item1.Rho * Math.Abs(1 - item1.Rho_ * item2.Rho) + Math.Pow(item.Tau, 2) * item1.Tau * item1.Tau * item2.Rho) / (Math.Abs(1 - item.Rho_ * item1.Rho) * Math.Abs(1 - item1.Rho_ * item2.Rho) - item1.Tau * item1.Tau * item.Rho_ * item2.Rho);
                            }
                        }
                    }
                }
            }
            return rho1Lambda;
        }

        /// <summary>
        /// The previous formula with Rho and Rho_ exchanged throughout.
        /// </summary>
        private Dictionary<int, double> RhoInLambda(Measurement substrate1, Measurement substrate2, Measurement substrate3)
        {
            Dictionary<int, double> rho_1Lambda = new Dictionary<int, double>();
            foreach (MeasurementItem item in substrate1.MeasurementItems)
            {
                foreach (MeasurementItem item1 in substrate2.MeasurementItems)
                {
                    if (item.Lambda == item1.Lambda)
                    {
                        foreach (MeasurementItem item2 in substrate3.MeasurementItems)
                        {
                            if (item1.Lambda == item2.Lambda)
                            {
                                rho_1Lambda[item.Lambda] = item.Rho_ + (Math.Pow(item.Tau, 2) * item1.Rho_ * Math.Abs(1 - item1.Rho * item2.Rho_) + Math.Pow(item.Tau, 2) * item1.Tau * item1.Tau * item2.Rho_) / (Math.Abs(1 - item.Rho * item1.Rho_) * Math.Abs(1 - item1.Rho * item2.Rho_) - item1.Tau * item1.Tau * item.Rho * item2.Rho_);
                            }
                        }
                    }
                }
            }
            return rho_1Lambda;
        }
        #endregion spectralFunctions

        /// <summary>
        /// Colour rendering index of the transmitted daylight. Tristimulus sums of
        /// tau·S_D65·colour-matching values give the u, v chromaticity and the terms t and s. Each
        /// of eight test colours is weighted by TestColorValue[j], taken through the same steps to
        /// W*, U* and V*, and compared with its reference values. Each colour scores 100 - 4.6·ΔE
        /// and Ra is the mean, so if every ΔE is 2, Ra is 100 - 9.2 = 90.8.
        /// </summary>
        private void calculateRa(Dictionary<int, double> tauLambda)
        {
            int firstLambda = 380;
            int lastLambda = 780;
            int deltaLambda = 10;

            double sum0 = 0;
            double sum1 = 0;
            double sum2 = 0;

            for (int k = firstLambda; k <= lastLambda; k += deltaLambda)
            {
                if (tauLambda.ContainsKey(k))
                {
                    try
                    {
                        sum0 += tauLambda[k] * mReferenceValues.GetS_D65_EN410ItemFromLambda(k).S_D65 * mReferenceValues.GetRa_xyzQuerItemFromLambda(k).X;
                        sum1 += tauLambda[k] * mReferenceValues.GetS_D65_EN410ItemFromLambda(k).S_D65 * mReferenceValues.GetRa_xyzQuerItemFromLambda(k).Y;
                        sum2 += tauLambda[k] * mReferenceValues.GetS_D65_EN410ItemFromLambda(k).S_D65 * mReferenceValues.GetRa_xyzQuerItemFromLambda(k).Z;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // u = 4X/(X+15Y+3Z) and v = 6Y/(X+15Y+3Z) of the transmitted light; t and s derive
            // from them and divide the per-colour terms below.
            double u = (4 * sum0 / (sum0 + 15 * sum1 + 3 * sum2));
            double v = (6 * sum1 / (sum0 + 15 * sum1 + 3 * sum2));
            double t = (1 / v) * (4 - u - 10 * v);
            double s = (1 / v) * (((double)1708 / 1000) * v + ((double)404 / 1000) - ((double)148 / 100) * u);

            double[] sum0_ = new double[8];
            double[] sum1_ = new double[8];
            double[] sum2_ = new double[8];

            double[] termU = new double[8];
            double[] termV = new double[8];
            double[] termX = new double[8];
            double[] termY = new double[8];
            double[] uAdapted = new double[8];
            double[] vAdapted = new double[8];
            double[] termW = new double[8];
            double[] uStern = new double[8];
            double[] vStern = new double[8];
            double[] di = new double[8];

            double summand = 0;

            for (int j = 0; j < 8; j++)
            {
                for (int k = firstLambda; k <= lastLambda; k += deltaLambda)
                {
                    if (tauLambda.ContainsKey(k))
                    {
                        try
                        {
                            sum0_[j] += tauLambda[k] * mReferenceValues.GetS_D65_EN410ItemFromLambda(k).S_D65 * mReferenceValues.GetRa_xyzQuerItemFromLambda(k).X * mReferenceValues.GetRa_betaItemFromLambda(k).TestColorValue[j];
                            sum1_[j] += tauLambda[k] * mReferenceValues.GetS_D65_EN410ItemFromLambda(k).S_D65 * mReferenceValues.GetRa_xyzQuerItemFromLambda(k).Y * mReferenceValues.GetRa_betaItemFromLambda(k).TestColorValue[j];
                            sum2_[j] += tauLambda[k] * mReferenceValues.GetS_D65_EN410ItemFromLambda(k).S_D65 * mReferenceValues.GetRa_xyzQuerItemFromLambda(k).Z * mReferenceValues.GetRa_betaItemFromLambda(k).TestColorValue[j];
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // The same u, v and derived terms for test colour j; dividing termX and termY by t
                // and s gives uAdapted and vAdapted.
                termU[j] = (4 * sum0_[j] / (sum0_[j] + 15 * sum1_[j] + 3 * sum2_[j]));
                termV[j] = (6 * sum1_[j] / (sum0_[j] + 15 * sum1_[j] + 3 * sum2_[j]));
                termX[j] = (1 / termV[j]) * (4 - termU[j] - 10 * termV[j]);
                termY[j] = (1 / termV[j]) * (((double)1708 / 1000) * termV[j] + ((double)404 / 1000) - ((double)148 / 100) * termU[j]);
                uAdapted[j] = (10.872 + 0.8802 * termX[j] / t - 8.2544 * termY[j] / s) / (16.518 + 3.2267 * termX[j] / t - 2.0636 * termY[j] / s);
                vAdapted[j] = 5.52 / (16.518 + 3.2267 * termX[j] / t - 2.0636 * termY[j] / s);
                // W* uses the cube root of the colour's Y as a percent of the light's Y,
                // 100·sum1_[j]/sum1.
                termW[j] = (25 * Math.Pow(((100 * sum1_[j] / sum1)), (double)1 / 3) - 17);
                uStern[j] = 13 * termW[j] * (uAdapted[j] - ((double)1978 / 10000));
                vStern[j] = 13 * termW[j] * (vAdapted[j] - ((double)3122 / 10000));

                // Distance to the reference values of test colour j + 1; the reference items are
                // numbered from 1.
                di[j] = Math.Sqrt(Math.Pow(uStern[j] - mReferenceValues.GetRa_UVWrItemFromNumber(j + 1).U, 2) + Math.Pow(vStern[j] - mReferenceValues.GetRa_UVWrItemFromNumber(j + 1).V, 2) + Math.Pow(termW[j] - mReferenceValues.GetRa_UVWrItemFromNumber(j + 1).W, 2));

                summand += 100 - 4.6 * di[j];
            }
            // Mean of the eight special indices, stored unrounded; calculate rounds it to one
            // decimal.
            mResult.Ra = summand / 8;
        }

        /// <summary>
        /// Solar weighted means over 300 to 2500 nm in 5 nm steps using S_global. Spectra on the 10
        /// nm grid match only every other step. The divisor counts only wavelengths present in all
        /// three spectra, unlike the visible routine, and the values are added to what mResult
        /// holds.
        /// </summary>
        private void calculateTauERhoEoutRhoEin(Dictionary<int, double> tauLambda, Dictionary<int, double> rhoOutLambda, Dictionary<int, double> rhoInLambda)
        {
            int firstLambda = 300;
            int lastLambda = 2500;
            int deltaLambda = 5;
            double deltaLambdaSum = 0;

            for (int i = firstLambda; i <= lastLambda; i += deltaLambda)
            {
                if (tauLambda.ContainsKey(i) && rhoOutLambda.ContainsKey(i) && rhoInLambda.ContainsKey(i))
                {
                    try
                    {
                        deltaLambdaSum += mReferenceValues.GetS_global_EN410ItemFromLambda(i).S_global;
                        mResult.TauE += tauLambda[i] * mReferenceValues.GetS_global_EN410ItemFromLambda(i).S_global;
                        mResult.RhoEout += rhoOutLambda[i] * mReferenceValues.GetS_global_EN410ItemFromLambda(i).S_global;
                        mResult.RhoEin += rhoInLambda[i] * mReferenceValues.GetS_global_EN410ItemFromLambda(i).S_global;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            mResult.TauE /= deltaLambdaSum;
            mResult.RhoEout /= deltaLambdaSum;
            mResult.RhoEin /= deltaLambdaSum;
        }

        /// <summary>
        /// Resets RhoEin and recomputes it from rhoInLambda in 10 nm steps, dividing by S_global
        /// summed over the wavelengths present.
        /// </summary>
        private void calculateRhoEin(Dictionary<int, double> tauLambda, Dictionary<int, double> rhoOutLambda, Dictionary<int, double> rhoInLambda)
        {
            int firstLambda = 300;
            int lastLambda = 2500;
            int deltaLambda = 10;
            double deltaLambdaSum = 0;
            mResult.RhoEin = 0;

            for (int i = firstLambda; i <= lastLambda; i += deltaLambda)
            {
                if (rhoInLambda.ContainsKey(i))
                {
                    try
                    {
                        deltaLambdaSum += mReferenceValues.GetS_global_EN410ItemFromLambda(i).S_global;
                        mResult.RhoEin += rhoInLambda[i] * mReferenceValues.GetS_global_EN410ItemFromLambda(i).S_global;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            mResult.RhoEin /= deltaLambdaSum;
        }

        /// <summary>
        /// Absorptance as a fraction from TauE and RhoEout, read by the one-pane calculateQi.
        /// calculate overwrites it with a rounded percent at the end.
        /// </summary>
        private void calculateAlphaE()
        {
            mResult.AlphaE = 1 - mResult.TauE - mResult.RhoEout;
        }

        /// <summary>
        /// UV transmittance over 280 to 380 nm in 5 nm steps (21 points), weighted by the
        /// interpolated U table. A wavelength absent from tau adds its weight to the divisor but
        /// nothing to the sum; one absent from the U table adds to neither. The value is added to
        /// what mResult.TauUV holds.
        /// </summary>
        private void calculateTauUV(Dictionary<int, double> tauLambda)
        {
            int start = 280;
            int end = 380;
            int stepWidth = 5;
            double deltaSum = 0;

            Dictionary<int, double> uLambdaExtrapolated = interpolateUlambda();            

            for (int i = start; i <= end; i += stepWidth)
            {                
                deltaSum += uLambdaExtrapolated.ContainsKey(i) ? uLambdaExtrapolated[i] : 0;
                mResult.TauUV += (tauLambda.ContainsKey(i) ? tauLambda[i] : 0) * (uLambdaExtrapolated.ContainsKey(i) ? uLambdaExtrapolated[i] : 0);
            }
            mResult.TauUV = mResult.TauUV / deltaSum;
        }

        /// <summary>
        /// Loads the U table into a dictionary in table order and inserts midpoints, matching the 5
        /// nm spectra it is paired with.
        /// </summary>
        private Dictionary<int, double> interpolateUlambda()
        {
            Dictionary<int, double> uLambdaPerLambda = new Dictionary<int, double>();
            foreach (U_lambdaItem item in mReferenceValues.U_lambdaValues)
            {
                uLambdaPerLambda[item.Lambda] = item.U;
            }
            return interpolateTauLambda(uLambdaPerLambda);
        }

        /// <summary>
        /// Only forwards to interpolateDictIntDouble.
        /// </summary>
        private Dictionary<int, double> interpolateTauLambda(Dictionary<int, double> tauLambda)
        {
            return interpolateDictIntDouble(tauLambda);
        }

        /// <summary>
        /// Doubles the resolution by inserting, between each pair of consecutive entries, a point
        /// at the integer midpoint key with the mean value. For example, 300 → 0.80 and 310 → 0.84
        /// add 305 → 0.82, while 300 and 315 add 307, since 15 / 2 is 7. Entries are taken in
        /// enumeration order, so the source must have been filled in ascending wavelength. A
        /// previous value of -1 or below suppresses the midpoint, the same test that detects the
        /// first entry.
        /// </summary>
        private Dictionary<int, double> interpolateDictIntDouble(Dictionary<int, double> tauLambda)
        {
            Dictionary<int, double> result = new Dictionary<int, double>();

            KeyValuePair<int, double> lastValue = new KeyValuePair<int, double>(-1, -1);

            foreach (KeyValuePair<int, double> item in tauLambda)
            {
                if (lastValue.Key > -1 && lastValue.Value > -1)
                {
                    int newLambda = ((item.Key - lastValue.Key) / 2 + lastValue.Key);
                    double newTau = ((item.Value - lastValue.Value) / 2 + lastValue.Value);

                    result[newLambda] = newTau;
                }

                result[item.Key] = item.Value;
                lastValue = item;
            }

            return result;
        }

        /// <summary>
        /// One pane: qi = AlphaE·Qi / (hi + Qi), with Qi = 3.6 + 4.1·ε/0.837 and hi 25, or 4.4 and
        /// hi 23 for GOST. For example, ε 0.8374 gives Qi ≈ 7.70, so qi = AlphaE·7.70/32.70 ≈
        /// 0.235·AlphaE.
        /// </summary>
        private void calculateQi(double epsilon_i, Measurement substrate)
        {
            double hi = 25;
            double Qi = 3.6 + 4.1 * epsilon_i / 0.837;
            if (mConstraints.Norm == Norm.GOST)
            {
                hi = 23;
                Qi = 3.6 + 4.4 * epsilon_i / 0.837;
            }
            mResult.qi = mResult.AlphaE * (Qi) / (hi + Qi);
        }

        /// <summary>
        /// Two panes: Alphae gives each pane's absorbed solar fraction, and qi = ((a1 + a2)/hi +
        /// a2/ht) / (1/Qi + 1/hi + 1/ht). ht is mHt, set by calculateUg, which must therefore run
        /// first.
        /// </summary>
        private void calculateQi(double epsilon_i, Measurement substrate1, Measurement substrate2)
        {
            double hi = 25;
            double Qi = 3.6 + 4.1 * epsilon_i / 0.837;
            if (mConstraints.Norm == Norm.GOST)
            {
                hi = 23;
                Qi = 3.6 + 4.4 * epsilon_i / 0.837;
            }
            double[] alphaE = Alphae(TauLambda(substrate1), RhoOutLambda(substrate1), RhoInLambda(substrate1), TauLambda(substrate2), RhoOutLambda(substrate2), RhoInLambda(substrate2));

            double ht = mHt;

            mResult.qi = ((alphaE[0] + alphaE[1]) / hi + alphaE[1] / ht) / (1 / Qi + 1 / hi + 1 / ht);
        }

        /// <summary>
        /// Three panes: qi = (a3/ht23 + (a2 + a3)/ht12 + (a1 + a2 + a3)/hi) / (1/Qi + 1/hi + 1/ht12
        /// + 1/ht23), with the gap coefficients from mHt12 and mHt23.
        /// </summary>
        private void calculateQi(double epsilon_i, Measurement substrate1, Measurement substrate2, Measurement substrate3)
        {
            double hi = 25;
            double Qi = 3.6 + 4.1 * epsilon_i / 0.837;
            if (mConstraints.Norm == Norm.GOST)
            {
                hi = 23;
                Qi = 3.6 + 4.4 * epsilon_i / 0.837;
            }
            double[] alphaE = Alphae(TauLambda(substrate1), RhoOutLambda(substrate1), RhoInLambda(substrate1), TauLambda(substrate2), RhoOutLambda(substrate2), RhoInLambda(substrate2), TauLambda(substrate3), RhoOutLambda(substrate3), RhoInLambda(substrate3));

            double ht12 = mHt12;
            double ht23 = mHt23;

            mResult.qi = ((alphaE[2] / ht23) + ((alphaE[2] + alphaE[1]) / ht12) + (alphaE[2] + alphaE[1] + alphaE[0]) / hi) / (1 / Qi + 1 / hi + 1 / ht12 + 1 / ht23);
        }

        /// <summary>
        /// For each wavelength, pane 1 absorbs 1 - t1 - r1 directly, plus its inside absorptance
        /// times the light returned by pane 2. Pane 2 absorbs 1 - t2 - r2 of the light passing pane
        /// 1. Both use the repeated-reflection factor 1/(1 - r1'·r2), are weighted by S_global, and
        /// are divided by the weight summed over the wavelengths used.
        /// </summary>
        private double[] Alphae(Dictionary<int, double> tauLambda1, Dictionary<int, double> rhoOutLambda1, Dictionary<int, double> rhoInLambda1, Dictionary<int, double> tauLambda2, Dictionary<int, double> rhoOutLambda2, Dictionary<int, double> rhoInLambda2)
        {
            int firstLamba = 300;
            int lastLambda = 2500;
            int deltaLamba = 10;
            double deltaLambdaSum = 0;
            double[] ergebnis = new double[2];
            ergebnis[0] = 0;
            ergebnis[1] = 0;
            for (int i = firstLamba; i <= lastLambda; i += deltaLamba)
            {
                if (tauLambda1.ContainsKey(i) && tauLambda2.ContainsKey(i) && rhoOutLambda1.ContainsKey(i) && rhoInLambda1.ContainsKey(i))
                {
                    try
                    {
                        deltaLambdaSum += mReferenceValues.GetS_global_EN410ItemFromLambda(i).S_global;
                        ergebnis[0] += (1 - tauLambda1[i] - rhoOutLambda1[i] + (1 - tauLambda1[i] - rhoInLambda1[i]) * tauLambda1[i] * rhoOutLambda2[i] / (1 - rhoInLambda1[i] * rhoOutLambda2[i])) * mReferenceValues.GetS_global_EN410ItemFromLambda(i).S_global; //f
                        ergebnis[1] += (1 - tauLambda2[i] - rhoOutLambda2[i]) * tauLambda1[i] / (1 - rhoInLambda1[i] * rhoOutLambda2[i]) * mReferenceValues.GetS_global_EN410ItemFromLambda(i).S_global; //r
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            ergebnis[0] /= deltaLambdaSum;
            ergebnis[1] /= deltaLambdaSum;
            return ergebnis;
        }

        /// <summary>
        /// Three-pane version: the same absorptances, with the two-gap divisor (1 - r1'r2)(1 -
        /// r2'r3) - t2²·r1'·r3 also used by the three-pane transmittance.
        /// </summary>
        private double[] Alphae(Dictionary<int, double> tauLambda1, Dictionary<int, double> rhoOutLambda1, Dictionary<int, double> rhoInLambda1, Dictionary<int, double> tauLambda2, Dictionary<int, double> rhoOutLambda2, Dictionary<int, double> rhoInLambda2, Dictionary<int, double> tauLambda3, Dictionary<int, double> rhoOutLambda3, Dictionary<int, double> rhoInLambda3)
        {
            int firstLamba = 300;
            int lastLambda = 2500;
            int deltaLamba = 10;
            double deltaLambdaSum = 0;
            double[] ergebnis = new double[3];
            ergebnis[0] = 0;
            ergebnis[1] = 0;
            ergebnis[2] = 0;

            for (int i = firstLamba; i <= lastLambda; i += deltaLamba)
            {
                if (tauLambda1.ContainsKey(i) && tauLambda2.ContainsKey(i) && tauLambda3.ContainsKey(i) && rhoOutLambda1.ContainsKey(i) && rhoInLambda1.ContainsKey(i) && rhoOutLambda2.ContainsKey(i) && rhoInLambda2.ContainsKey(i) && rhoOutLambda3.ContainsKey(i))
                {
                    try
                    {
                        deltaLambdaSum += mReferenceValues.GetS_global_EN410ItemFromLambda(i).S_global;
                        ergebnis[0] += (1 - tauLambda1[i] - rhoOutLambda1[i] + (tauLambda1[i] * (1 - tauLambda1[i] - rhoInLambda1[i]) * rhoOutLambda2[i] * (1 - rhoInLambda2[i] * rhoOutLambda3[i]) + tauLambda1[i] * Math.Pow(tauLambda2[i], 2) * (1 - tauLambda1[i] - rhoInLambda1[i]) * rhoOutLambda3[i]) / ((1 - rhoInLambda1[i] * rhoOutLambda2[i]) * (1 - rhoInLambda2[i] * rhoOutLambda3[i]) - Math.Pow(tauLambda2[i], 2) * rhoInLambda1[i] * rhoOutLambda3[i])) * mReferenceValues.GetS_global_EN410ItemFromLambda(i).S_global;
                        ergebnis[1] += (tauLambda1[i] * (1 - tauLambda2[i] - rhoOutLambda2[i]) * (1 - rhoInLambda2[i] * rhoOutLambda3[i]) + tauLambda1[i] * tauLambda2[i] * (1 - tauLambda2[i] - rhoInLambda2[i]) * rhoOutLambda3[i]) / ((1 - rhoInLambda1[i] * rhoOutLambda2[i]) * (1 - rhoInLambda2[i] * rhoOutLambda3[i]) - Math.Pow(tauLambda2[i], 2) * rhoInLambda1[i] * rhoOutLambda3[i]) * mReferenceValues.GetS_global_EN410ItemFromLambda(i).S_global;
                        ergebnis[2] += (tauLambda1[i] * tauLambda2[i] * (1 - tauLambda3[i] - rhoOutLambda3[i]) / ((1 - rhoInLambda1[i] * rhoOutLambda2[i]) * (1 - rhoInLambda2[i] * rhoOutLambda3[i]) - Math.Pow(tauLambda2[i], 2) * rhoInLambda1[i] * rhoOutLambda3[i])) * mReferenceValues.GetS_global_EN410ItemFromLambda(i).S_global;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            ergebnis[0] /= deltaLambdaSum;
            ergebnis[1] /= deltaLambdaSum;
            ergebnis[2] /= deltaLambdaSum;
            return ergebnis;
        }

        /// <summary>
        /// Computes Ug and DesignUg, plus R and DesignR for GOST. Each gas space gets a coefficient
        /// from heatConductivityCoefficient, and glass adds thickness/1000. The Design values use
        /// the norm's temperatures (from the location for GOST); Ug uses a fixed 290.5 K / 275.5 K
        /// pair. With more than one gas space the temperature drop is shared out by iteration;
        /// otherwise one pass is made. The two branches hold h in different forms.
        /// </summary>
        private void calculateUg(List<GasMixture> gasMixtures, List<Measurement> substrates, List<List<double>> correctedEpsilonsPerGasspacer)
        {
            double hi = 25;
            double he = 25;
            double Qi = 7.7;
            if (mConstraints.Norm == Norm.GOST)
            {
                hi = 23;
                he = 23;
                Qi = 8;
            }

            double Qxi = 0;
            double Qx = 3.6;
            double Qx0 = 0;
            double U0i = 0;
            double Aw = 0;
            double strahlungsAnteil = 1;

            // Default temperatures: Te 290.5 K and Ti 275.5 K give Tm 283 K and a 15 K difference,
            // and Tm - 273.0 = 10 is the temperature passed to the gas tables.
            double winterTemperature = 10.0;
            double Te = 290.5;
            double Ti = 275.5;
            double Tm = (Te + Ti) / 2;
            double Td7 = Te - Ti;

            List<double> DeltaT = new List<double>();
            List<double> heatConductivityCoefficientPerGasspacer = new List<double>();

            double lastDeviation = 0;
            double currentDeviation = double.PositiveInfinity;
            
            double h = 0;
            double hS2 = 0;

            if (mConstraints.Norm == Norm.GOST)
            {
                try
                {
                    // For GOST, he = 10 + 4.1·wind speed, so 5 gives 30.5. If the location lookup
                    // throws, the values not yet read keep their defaults: he 23 and a winter
                    // temperature of 10.
                    he = 10 + 4.1 * mReferenceValues.GetLocationByName(mConstraints.Location).AverageWindSpeed;
                    winterTemperature = mReferenceValues.GetLocationByName(mConstraints.Location).AverageWinterTemperatur;
                }
                catch
                {
                }
                // For example, a winter temperature of -20 gives Ti 253.15 K, Te 293.15 K, Tm
                // 273.15 K and a 40 K difference.
                Ti = winterTemperature + 273.15;
                Te = 20 + 273.15;
                Tm = (Te + Ti) / 2;
                Td7 = Te - Ti;
            }

            // More than one gas space: start with an equal share of the temperature difference per
            // space, then iterate.
            if (gasMixtures.Count > 1)
            {
                for (int i = 0; i < gasMixtures.Count; i++)
                {
                    DeltaT.Add(Td7 / gasMixtures.Count);
                }
                // Each pass computes every space's coefficient at its current share, sums the
                // resistances 1/h, and redistributes the difference in proportion to each
                // resistance. It stops when the sum changes by 0.0001 or less. currentDeviation
                // starts at infinity, so at least two passes run.
                while (Math.Abs(currentDeviation - lastDeviation) > 0.0001)
                {
                    currentDeviation = lastDeviation;
                    lastDeviation = 0;

                    heatConductivityCoefficientPerGasspacer.Clear();
                    foreach (GasMixture item in gasMixtures)
                    {
                        heatConductivityCoefficientPerGasspacer.Add(0);
                    }                    
                    for (int j = 0; j < gasMixtures.Count; j++)
                    {
                        interpolateGasProperties(Tm - 273.0, gasMixtures[j]);
                        heatConductivityCoefficientPerGasspacer[j] = heatConductivityCoefficient
                            (
                            gasMixPropertys(gasMixtures[j], Tm - 273.0),
                            gasMixtures[j].Thickness,
                            Tm - 273.0, correctedEpsilonsPerGasspacer[j][0],
                            correctedEpsilonsPerGasspacer[j][1],
                            DeltaT[j],
                            Tm,
                            mConstraints.Slope
                            );
                        lastDeviation += (1 / heatConductivityCoefficientPerGasspacer[j]);
                    }
                    // hS2 is the total resistance of gaps and glass at the norm temperatures, used
                    // for the Design values.
                    hS2 = lastDeviation;
                    foreach (Measurement item in substrates)
                    {
                        // Glass counts as thickness in mm divided by 1000, so 4 mm adds 0.004.
                        hS2 += item.Thickness / 1000;
                    }
                    // For example, two gaps with resistances 0.1 and 0.3 and a 15 K difference get
                    // 3.75 K and 11.25 K on the next pass.
                    for (int j = 0; j < gasMixtures.Count; j++)
                    {
                        DeltaT[j] = Td7 * (1 / heatConductivityCoefficientPerGasspacer[j]) / lastDeviation;
                    }
                }
                // A second iteration with the fixed 290.5/275.5 K pair gives the h used for Ug.
                lastDeviation = 0;
                currentDeviation = double.PositiveInfinity;
                Te = 290.5;
                Ti = 275.5;
                Tm = (Te + Ti) / 2;
                Td7 = Te - Ti;

                DeltaT.Clear();
                for (int i = 0; i < gasMixtures.Count; i++)
                {
                    DeltaT.Add(Td7 / gasMixtures.Count);
                }
                while (Math.Abs(currentDeviation - lastDeviation) > 0.0001)
                {
                    currentDeviation = lastDeviation;
                    lastDeviation = 0;

                    heatConductivityCoefficientPerGasspacer.Clear();
                    foreach (GasMixture item in gasMixtures)
                    {
                        heatConductivityCoefficientPerGasspacer.Add(0);
                    }
                    for (int j = 0; j < gasMixtures.Count; j++)
                    {
                        interpolateGasProperties(Tm - 273.0, gasMixtures[j]);
                        heatConductivityCoefficientPerGasspacer[j] = heatConductivityCoefficient
                            (
                            gasMixPropertys(gasMixtures[j], Tm - 273.0),
                            gasMixtures[j].Thickness,
                            Tm - 273.0, correctedEpsilonsPerGasspacer[j][0],
                            correctedEpsilonsPerGasspacer[j][1],
                            DeltaT[j],
                            Tm,
                            mConstraints.Slope
                            );
                        lastDeviation += (1 / heatConductivityCoefficientPerGasspacer[j]);
                    }
                    h = lastDeviation;
                    foreach (Measurement item in substrates)
                    {
                        h += item.Thickness / 1000;
                    }
                    for (int j = 0; j < gasMixtures.Count; j++)
                    {
                        DeltaT[j] = Td7 * (1 / heatConductivityCoefficientPerGasspacer[j]) / lastDeviation;
                    }
                }
                // U0i scales 4.1 (4.4 for GOST) by the last face's emissivity relative to
                // correctEpsilon(0.89), and Qx0 = 3.6 + U0i. With the default emissivity, U0i is
                // 4.1 and Qx0 is 7.7.
                U0i = 4.1 * correctedEpsilonsPerGasspacer[2][0] / correctEpsilon(0.89);
                if (mConstraints.Norm == Norm.GOST)
                {
                    U0i = 4.4 * correctedEpsilonsPerGasspacer[2][0] / correctEpsilon(0.89);
                }
                Qx0 = U0i + Qx;

                // Here h is a resistance, so mHt stores its inverse. mHt12 and mHt23 take the
                // first two gaps' coefficients from the last pass.
                mHt = 1 / h;

                mHt12 = heatConductivityCoefficientPerGasspacer[0];
                mHt23 = heatConductivityCoefficientPerGasspacer[1];

                // Ug = 1/(1/hi + h + 1/Qi). The design value uses hS2 and Qx0, and for GOST 1/he
                // on the outside; R and DesignR are the inverses.
                if (mConstraints.Norm == Norm.EN410)
                {
                    ((INormEN410Result)mResult).Ug = 1 / ((1 / hi) + h + (1 / Qi));
                    ((INormEN410Result)mResult).DesignUg = 1 / ((1 / hi) + hS2 + (1 / Qx0));
                }
                if (mConstraints.Norm == Norm.GOST)
                {
                    ((INormGostResult)mResult).Ug = 1 / ((1 / hi) + h + (1 / Qi));
                    ((INormGostResult)mResult).R = 1 / ((INormGostResult)mResult).Ug;
                    ((INormGostResult)mResult).DesignUg = 1 / ((1 / he) + hS2 + (1 / Qx0));
                    ((INormGostResult)mResult).DesignR = 1 / ((INormGostResult)mResult).DesignUg;
                }
            }
            else
            {
                // At most one gas space. Every space here uses the first face pair [0][0] and
                // [0][1] and the full temperature difference, with no iteration. hS2 = 1/(Qxi +
                // Aw) is a coefficient here, not a resistance as in the other branch.
                for (int j = 0; j < gasMixtures.Count; j++)
                {
                    interpolateGasProperties(Tm - 273.0, gasMixtures[j]);
                    Qxi += 1 / heatConductivityCoefficient(gasMixPropertys(gasMixtures[j], Tm - 273.0), gasMixtures[j].Thickness, Tm - 273.0, correctedEpsilonsPerGasspacer[0][0], correctedEpsilonsPerGasspacer[0][1], Td7, Tm, mConstraints.Slope);
                }
                foreach (Measurement item in substrates)
                {
                    // Aw sums glass thickness in metres with factor 1, so two 4 mm panes give
                    // 0.008.
                    Aw += item.Thickness / 1000 * strahlungsAnteil;
                }

                hS2 = (1 / (Qxi + Aw));

                Qxi = 0;
                Te = 290.5;
                Ti = 275.5;
                Tm = (Te + Ti) / 2;
                Td7 = Te - Ti;

                for (int j = 0; j < gasMixtures.Count; j++)
                {
                    interpolateGasProperties(Tm - 273.0, gasMixtures[j]);
                    Qxi += 1 / heatConductivityCoefficient(gasMixPropertys(gasMixtures[j], Tm - 273.0), gasMixtures[j].Thickness, Tm - 273.0, correctedEpsilonsPerGasspacer[0][0], correctedEpsilonsPerGasspacer[0][1], Td7, Tm, mConstraints.Slope);
                }
                // h for Ug, again computed at the fixed 290.5/275.5 K pair.
                h = (1 / (Qxi + Aw));

                // With a gas space, the design emissivity is entry [1][0]; a single pane has no
                // gas space and uses its second face, [0][1].
                if (gasMixtures.Count > 0)
                {
                    U0i = 4.1 * correctedEpsilonsPerGasspacer[1][0] / correctEpsilon(0.89);
                    if (mConstraints.Norm == Norm.GOST)
                    {
                        U0i = 4.4 * correctedEpsilonsPerGasspacer[1][0] / correctEpsilon(0.89);
                    }
                    Qx0 = U0i + Qx;
                }
                else if (gasMixtures.Count == 0)
                {
                    U0i = 4.1 * correctedEpsilonsPerGasspacer[0][1] / correctEpsilon(0.89);
                    if (mConstraints.Norm == Norm.GOST)
                    {
                        U0i = 4.4 * correctedEpsilonsPerGasspacer[0][1] / correctEpsilon(0.89);
                    }
                    Qx0 = U0i + Qx;
                }

                // Here h is already a coefficient and is stored as it is.
                mHt = h;

                // Since h and hS2 are coefficients in this branch, the formulas take 1/h. For a
                // single 4 mm pane under EN410, Qxi is 0, h = 1/0.004 = 250 and Ug = 1/(0.04 +
                // 0.004 + 0.1299) ≈ 5.75.
                if (mConstraints.Norm == Norm.EN410)
                {
                    ((INormEN410Result)mResult).Ug = 1 / ((1 / hi) + (1 / h) + (1 / Qi));
                    ((INormEN410Result)mResult).DesignUg = 1 / ((1 / hi) + (1 / hS2) + (1 / Qx0));
                }
                if (mConstraints.Norm == Norm.GOST)
                {
                    ((INormGostResult)mResult).Ug = 1 / ((1 / hi) + (1 / h) + (1 / Qi));
                    ((INormGostResult)mResult).R = 1 / ((INormGostResult)mResult).Ug;
                    ((INormGostResult)mResult).DesignUg = 1 / ((1 / he) + (1 / hS2) + (1 / Qx0));
                    ((INormGostResult)mResult).DesignR = 1 / ((INormGostResult)mResult).DesignUg;
                }
            }
        }

        /// <summary>
        /// Makes sure all five gases have property values at the given temperature. A successful
        /// density read for air counts as proof that values exist. If the read throws, all five
        /// gases get values stored at this temperature, interpolated between the table points -10,
        /// 0, 10 and 20, or extrapolated outside that span. For example, 5 is interpolated between
        /// 0 and 10, and exactly 0 falls in the -10 to 0 range.
        /// </summary>
        private void interpolateGasProperties(double temperature, GasMixture gasMixture)
        {
            try
            {
                gasMixture.Air.GasItem.density(temperature);
            }
            catch (Exception)
            {
                if (temperature >= -10 && temperature <= 0)
                {
                    interpolatePerGas(gasMixture.Air.GasItem, temperature, -10, 0);
                    interpolatePerGas(gasMixture.Argon.GasItem, temperature, -10, 0);
                    interpolatePerGas(gasMixture.Crypton.GasItem, temperature, -10, 0);
                    interpolatePerGas(gasMixture.SF6.GasItem, temperature, -10, 0);
                    interpolatePerGas(gasMixture.Xenon.GasItem, temperature, -10, 0);
                }
                else if (temperature > 0 && temperature <= 10)
                {
                    interpolatePerGas(gasMixture.Air.GasItem, temperature, 0, 10);
                    interpolatePerGas(gasMixture.Argon.GasItem, temperature, 0, 10);
                    interpolatePerGas(gasMixture.Crypton.GasItem, temperature, 0, 10);
                    interpolatePerGas(gasMixture.SF6.GasItem, temperature, 0, 10);
                    interpolatePerGas(gasMixture.Xenon.GasItem, temperature, 0, 10);
                }
                else if (temperature > 10 && temperature <= 20)
                {
                    interpolatePerGas(gasMixture.Air.GasItem, temperature, 10, 20);
                    interpolatePerGas(gasMixture.Argon.GasItem, temperature, 10, 20);
                    interpolatePerGas(gasMixture.Crypton.GasItem, temperature, 10, 20);
                    interpolatePerGas(gasMixture.SF6.GasItem, temperature, 10, 20);
                    interpolatePerGas(gasMixture.Xenon.GasItem, temperature, 10, 20);
                }
                else
                {
                    extrapolateGasProperties(temperature, gasMixture);
                }
            }
            return;
        }

        /// <summary>
        /// Reads the four properties at both borders, which must exist, and stores the interpolated
        /// values at the temperature through the setter overloads.
        /// </summary>
        private void interpolatePerGas(Gas gas, double temperature, double leftBorder, double rightBorder)
        {
            gas.density(temperature, linearInterpolation(temperature, gas.density(leftBorder), gas.density(rightBorder), leftBorder, rightBorder));
            gas.heatCapacity(temperature, linearInterpolation(temperature, gas.heatCapacity(leftBorder), gas.heatCapacity(rightBorder), leftBorder, rightBorder));
            gas.thermalConductivity(temperature, linearInterpolation(temperature, gas.thermalConductivity(leftBorder), gas.thermalConductivity(rightBorder), leftBorder, rightBorder));
            gas.viscosity(temperature, linearInterpolation(temperature, gas.viscosity(leftBorder), gas.viscosity(rightBorder), leftBorder, rightBorder));
        }

        /// <summary>
        /// The weights fall linearly with distance: at 2.5 between 0 and 10 the left value gets
        /// 0.75 and the right 0.25, and the two weights always add to 1.
        /// </summary>
        private double linearInterpolation(double temperature, double leftValue, double rightValue, double leftBorder, double rightBorder)
        {
            double delta_1 = temperature - leftBorder;
            double delta_2 = rightBorder - temperature;
            double factor_links = 1 - delta_1 / (rightBorder - leftBorder);
            double factor_rechts = 1 - delta_2 / (rightBorder - leftBorder);
            return leftValue * factor_links + rightValue * factor_rechts;
        }

        /// <summary>
        /// Stores straight-line fits for the density, viscosity and conductivity of each gas and
        /// copies the heat capacity from its value at 10. It first re-checks air's density and does
        /// nothing if that value already exists.
        /// </summary>
        private void extrapolateGasProperties(double temperature, GasMixture gasMixture)
        {
            try
            {
                gasMixture.Air.GasItem.density(temperature);
            }
            catch (Exception)
            {
                // Each fit is evaluated at temperature + 273.15 and stored under the temperature
                // key passed in.
                double v21 = 2.5277183333333335 - 0.004566666666666667 * (temperature + 273.15);
                gasMixture.Air.GasItem.density(temperature, v21);
                double v22 = 3.4525e-06 + 5e-08 * (temperature + 273.15);
                gasMixture.Air.GasItem.viscosity(temperature, v22);
                double v23 = 0.002308 + 8e-05 * (temperature + 273.15);
                gasMixture.Air.GasItem.thermalConductivity(temperature, v23);
                // Heat capacity is not fitted; the value stored at 10 is reused, so that value
                // must exist.
                double v24 = gasMixture.Air.GasItem.heatCapacity(10.0);
                gasMixture.Air.GasItem.heatCapacity(temperature, v24);

                double v25 = 3.486845 - 0.0063 * (temperature + 273.15);
                gasMixture.Argon.GasItem.density(temperature, v25);
                double v26 = 3.7138333e-06 + 6.33333e-08 * (temperature + 273.15);
                gasMixture.Argon.GasItem.viscosity(temperature, v26);
                double v27 = 0.0026825 + 5e-05 * (temperature + 273.15);
                gasMixture.Argon.GasItem.thermalConductivity(temperature, v27);
                double v28 = gasMixture.Argon.GasItem.heatCapacity(10.0);
                gasMixture.Argon.GasItem.heatCapacity(temperature, v28);

                double v29 = 7.35821 - 0.0134 * (temperature + 273.15);
                gasMixture.Crypton.GasItem.density(temperature, v29);
                double v30 = 4.1795e-06 + 7e-08 * (temperature + 273.15);
                gasMixture.Crypton.GasItem.viscosity(temperature, v30);
                double v31 = 0.0010518 + 2.8e-05 * (temperature + 273.15);
                gasMixture.Crypton.GasItem.thermalConductivity(temperature, v31);
                double v32 = gasMixture.Crypton.GasItem.heatCapacity(10.0);
                gasMixture.Crypton.GasItem.heatCapacity(temperature, v32);

                double v33 = 11.6120633333333 - 0.0208666666667 * (temperature + 273.15);
                gasMixture.Xenon.GasItem.density(temperature, v33);
                double v34 = 1.3946167e-06 + 7.36667e-08 * (temperature + 273.15);
                gasMixture.Xenon.GasItem.viscosity(temperature, v34);
                double v35 = 0.0003854 + 1.73333333e-05 * (temperature + 273.15);
                gasMixture.Xenon.GasItem.thermalConductivity(temperature, v35);
                double v36 = gasMixture.Xenon.GasItem.heatCapacity(10.0);
                gasMixture.Xenon.GasItem.heatCapacity(temperature, v36);

                double v37 = 13.21223 - 0.0242 * (temperature + 273.15);
                gasMixture.SF6.GasItem.density(temperature, v37);
                double v38 = 3.8303e-06 + 3.8e-08 * (temperature + 273.15);
                gasMixture.SF6.GasItem.viscosity(temperature, v38);
                double v39 = -0.0094234166667 + 7.83333333e-05 * (temperature + 273.15);
                gasMixture.SF6.GasItem.thermalConductivity(temperature, v39);
                double v40 = gasMixture.SF6.GasItem.heatCapacity(10.0);
                gasMixture.SF6.GasItem.heatCapacity(temperature, v40);
            }
        }

        /// <summary>
        /// Mixes the properties as percentage-weighted sums, so 90 % argon and 10 % air give
        /// 0.9·ρ_argon + 0.1·ρ_air. Percentages are not checked to add up to 100. The mixture's
        /// values are stored under the same temperature key.
        /// </summary>
        private Gas gasMixPropertys(GasMixture gasMixture, double temperature)
        {
            Gas gasResult = new Gas();

            double density = 0;
            double viscositiy = 0;
            double thermalConductivity = 0;
            double heatCapacity = 0;

            density = gasMixture.Air.GasItem.density(temperature) * gasMixture.Air.Percentage / 100 + gasMixture.Argon.GasItem.density(temperature) * gasMixture.Argon.Percentage / 100 + gasMixture.Crypton.GasItem.density(temperature) * gasMixture.Crypton.Percentage / 100 + gasMixture.SF6.GasItem.density(temperature) * gasMixture.SF6.Percentage / 100 + gasMixture.Xenon.GasItem.density(temperature) * gasMixture.Xenon.Percentage / 100;
            gasResult.density(temperature, density);

            viscositiy = gasMixture.Air.GasItem.viscosity(temperature) * gasMixture.Air.Percentage / 100 + gasMixture.Argon.GasItem.viscosity(temperature) * gasMixture.Argon.Percentage / 100 + gasMixture.Crypton.GasItem.viscosity(temperature) * gasMixture.Crypton.Percentage / 100 + gasMixture.SF6.GasItem.viscosity(temperature) * gasMixture.SF6.Percentage / 100 + gasMixture.Xenon.GasItem.viscosity(temperature) * gasMixture.Xenon.Percentage / 100;
            gasResult.viscosity(temperature, viscositiy);

            thermalConductivity = gasMixture.Air.GasItem.thermalConductivity(temperature) * gasMixture.Air.Percentage / 100 + gasMixture.Argon.GasItem.thermalConductivity(temperature) * gasMixture.Argon.Percentage / 100 + gasMixture.Crypton.GasItem.thermalConductivity(temperature) * gasMixture.Crypton.Percentage / 100 + gasMixture.SF6.GasItem.thermalConductivity(temperature) * gasMixture.SF6.Percentage / 100 + gasMixture.Xenon.GasItem.thermalConductivity(temperature) * gasMixture.Xenon.Percentage / 100;
            gasResult.thermalConductivity(temperature, thermalConductivity);

            heatCapacity = gasMixture.Air.GasItem.heatCapacity(temperature) * gasMixture.Air.Percentage / 100 + gasMixture.Argon.GasItem.heatCapacity(temperature) * gasMixture.Argon.Percentage / 100 + gasMixture.Crypton.GasItem.heatCapacity(temperature) * gasMixture.Crypton.Percentage / 100 + gasMixture.SF6.GasItem.heatCapacity(temperature) * gasMixture.SF6.Percentage / 100 + gasMixture.Xenon.GasItem.heatCapacity(temperature) * gasMixture.Xenon.Percentage / 100;
            gasResult.heatCapacity(temperature, heatCapacity);

            return gasResult;
        }

        /// <summary>
        /// Coefficient of one gas space: the gas term plus the radiation term. The gas term is
        /// Nu·λ/s with s = thickness/1000 and Nu = a·(Tmetric·pv_pt0)^n. a and n come from the
        /// slope, and Nu is never below 1.
        /// </summary>
        private double heatConductivityCoefficient(Gas gas, double gasThickness, double temperature, double epsilon1, double epsilon2, double Tdelta, double Tm, int slope)
        {
            double a = interpolateA(slope);
            double n = interpolateN(slope);
            double stephen = 5.67e-8;
            // pv_pt0 = μ·c/λ of the mixture at the gas temperature.
            double pv_pt0 = (gas.viscosity(temperature) * gas.heatCapacity(temperature)) / gas.thermalConductivity(temperature);
            double g = 9.81;

            // Tmetric = g·s³·ΔT·ρ² / (Tm·μ²), so it grows with the cube of the gap width.
            double Tmetric = g * Math.Pow(gasThickness / 1000, 3) * (Tdelta) * Math.Pow(gas.density(temperature), 2) / (Tm * Math.Pow(gas.viscosity(temperature), 2));

            double Nu = a * Math.Pow(Tmetric * pv_pt0, n);
            // The floor at 1 also covers a slope outside 0 to 90, where a is 0 and Nu would be 0;
            // the gap then conducts as λ/s.
            Nu = Nu < 1 ? 1 : Nu;

            double Qg0 = Nu * (gas.thermalConductivity(temperature) / (gasThickness / 1000));
            // Radiation term 4σ·Tm³/(1/ε1 + 1/ε2 - 1); with both ε at 0.8374 and Tm 283 K it is
            // about 3.70.
            double Qr = 4.0 * stephen * (1.0 / ((1.0 / epsilon1) + (1.0 / epsilon2) - 1.0)) * Math.Pow(Tm, 3);

            return Qr + Qg0;
        }

        /// <summary>
        /// Piecewise linear in the slope: 0.16 at 0°, falling to 0.10 at 45° and to 0.035 at 90°.
        /// It returns 0 outside 0 to 90.
        /// </summary>
        private double interpolateA(double degree)
        {
            double factor = 0;
            if (0 <= degree && degree < 45)
            {
                factor = 0.16 + (-1 / 750.0) * (degree - 0);
            }
            if (45 <= degree && degree <= 90)
            {
                factor = 0.10 + (-0.0014444444444444446) * (degree - 45);
            }
            return factor;
        }

        /// <summary>
        /// Piecewise linear: 0.28 at 0°, 0.31 at 45° and 0.38 at 90°, and 0 outside that span.
        /// </summary>
        private double interpolateN(double degree)
        {
            double factor = 0;
            if (0 <= degree && degree < 45)
            {
                factor = 0.28 + 0.000666666666666666 * (degree - 0);
            }
            if (45 <= degree && degree <= 90)
            {
                factor = 0.31 + 0.0015555555555555557 * (degree - 45);
            }
            return factor;
        }

        /// <summary>
        /// Works on fractions, before the percent scaling in calculate: TauE 0.50 and qi 0.05 give
        /// 0.55.
        /// </summary>
        private void calculateG()
        {
            mResult.g = mResult.TauE + mResult.qi;
        }

        /// <summary>
        /// For example, g 0.60 gives SC ≈ 0.690.
        /// </summary>
        private void calculateSC()
        {
            mResult.SC = mResult.g / 0.87;
        }

        /// <summary>
        /// Refractive index at each 10 nm from 300 to 2500 nm, from a formula in the wavelength in
        /// µm. At 500 nm it gives 1.513 - 0.00079 + 0.01585 ≈ 1.528.
        /// </summary>
        private Dictionary<int, double> calculateNlambda()
        {
            Dictionary<int, double> nLambda = new Dictionary<int, double>();
            int startLambda = 300;
            int endLambda = 2500;
            int stepWidth = 10;
            for (int i = startLambda; i <= endLambda; i += stepWidth)
            {
                nLambda[i] = 1.513 - 3.169E-03 * Math.Pow((double)i / 1000, 2) + 3.962E-03 / Math.Pow((double)i / 1000, 2);
            }
            return nLambda;
        }

        /// <summary>
        /// Converts a measurement from thickness x to thickness y. For each wavelength it takes the
        /// surface reflectance from the index, solves the internal transmittance from the measured
        /// tau, raises it to y/x, and rebuilds tau and reflectance. The same reflectance is written
        /// for both sides, and only wavelengths of tauXlambda on the 10 nm grid are kept. For
        /// example, an internal transmittance of 0.96 at 4 mm becomes 0.96² ≈ 0.922 at 8 mm.
        /// </summary>
        private Measurement thicknessConversion(Dictionary<int, double> tauXlambda, Dictionary<int, double> rhoOutLambda, Dictionary<int, double> rhoInLambda, double x, double y)
        {
            Dictionary<int, double> tauYlambda = new Dictionary<int, double>();
            Dictionary<int, double> rhoSlambda = new Dictionary<int, double>();

            int start = 300;
            int end = 2500;
            int stepWidth = 10;
            double currentRhoSlambda = 0.0;
            double currentrhoSlambda = 0.0;
            double currenttauIlambda = 0.0;

            for (int i = start; i <= end; i += stepWidth)
            {
                if (tauXlambda.ContainsKey(i))
                {
                    try
                    {
                        currentRhoSlambda = calculateRhoSlambda(i);
                        currenttauIlambda = calculateTauIxLambda(tauXlambda[i], currentRhoSlambda);
                        // currentrhoSlambda holds the internal transmittance at the new thickness.
                        currentrhoSlambda = Math.Pow(currenttauIlambda, y / x);
                        // tau and the surface reflectance are rebuilt from ρ and the scaled
                        // internal transmittance, using the same repeated-reflection term.
                        tauYlambda[i] = (Math.Pow((1 - currentRhoSlambda), 2) * currentrhoSlambda) / (1 - Math.Pow(currentRhoSlambda, 2) * Math.Pow(currentrhoSlambda, 2));
                        rhoSlambda[i] = currentRhoSlambda * (1 + (Math.Pow((1 - currentRhoSlambda), 2) * Math.Pow(currentrhoSlambda, 2)) / (1 - Math.Pow(currentRhoSlambda, 2) * Math.Pow(currentrhoSlambda, 2)));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            Measurement result = new Measurement(y);
            foreach (int item in tauYlambda.Keys)
            {
                result.MeasurementItems.Add(new MeasurementItem(item, tauYlambda[item], rhoSlambda[item], rhoSlambda[item]));
            }
            return result;
        }

        /// <summary>
        /// Surface reflectance ((n - 1)/(n + 1))²; at 500 nm, n ≈ 1.528 gives about 0.0436.
        /// </summary>
        private double calculateRhoSlambda(int currentWaveLength)
        {
            Dictionary<int, double> myNlambda = calculateNlambda();
            return Math.Pow((myNlambda[currentWaveLength] - 1) / (myNlambda[currentWaveLength] + 1), 2);
        }

        /// <summary>
        /// Solves tau = (1 - ρ)²·τi / (1 - ρ²·τi²) for the internal transmittance τi, taking the
        /// positive root. With ρ 0.0436 and tau 0.88, τi ≈ 0.960. Zero inputs return 0, which
        /// several callers replace by 1.
        /// </summary>
        private double calculateTauIxLambda(double tauXlambda, double rhoSlambda)
        {
            if (tauXlambda.Equals(0) || rhoSlambda.Equals(0))
            {
                return 0;
            }
            return (Math.Sqrt(Math.Pow((1 - rhoSlambda), 4) + 4 * Math.Pow(rhoSlambda, 2) * Math.Pow(tauXlambda, 2)) - Math.Pow((1 - rhoSlambda), 2)) / (2 * Math.Pow(rhoSlambda, 2) * tauXlambda);
        }

        /// <summary>
        /// Isolates one coating from a coated sample and places it on another glass. The sample's
        /// uncoated reference gives the internal transmittance, and ρ comes from the index. From
        /// these it derives the coating's rho_xx, rho_i and tau_xx, then combines them with the
        /// destination glass's internal transmittance raised to newThickness/thickness. Results are
        /// clamped, written into the ref dictionaries and smoothed; the coating properties are also
        /// returned as r1, r2 and tc.
        /// </summary>
        private Dictionary<string, Dictionary<int, double>> coatingCalculation(Dictionary<int, double> tauLambdaLayer, Dictionary<int, double> rhoOutLambdaLayer, Dictionary<int, double> rhoInLambdaLayer, Dictionary<int, double> tauLambdaReference, Dictionary<int, double> rhoOutLambdaReference, Dictionary<int, double> rhoInLambdaReference, Dictionary<int, double> taulambdaDestination, double newThickness, double thickness, ref Dictionary<int, double> tauLambdaResult, ref Dictionary<int, double> rhoOutLambdaResult, ref Dictionary<int, double> rhoInLambdaResult)
        {
            Dictionary<string, Dictionary<int, double>> result = new Dictionary<string, Dictionary<int, double>>();
            Dictionary<int, double> r1 = new Dictionary<int, double>();
            Dictionary<int, double> r2 = new Dictionary<int, double>();
            Dictionary<int, double> tc = new Dictionary<int, double>();

            int start = 300;
            int end = 2500;
            int stepWidth = 10;
            double secureReferenceFactor = 0;
            double nbysv = 0;
            double rho_s = 0;
            double rho_i = 0;
            double rho_xx = 0;
            double tau_xx = 0;

            for (int i = start; i <= end; i += stepWidth)
            {
                // Wavelengths absent from any of the inputs used are left as they were in the
                // result dictionaries.
                if (tauLambdaReference.ContainsKey(i) && rhoOutLambdaLayer.ContainsKey(i) && rhoInLambdaLayer.ContainsKey(i) && tauLambdaLayer.ContainsKey(i) && taulambdaDestination.ContainsKey(i))
                {
                    try
                    {
                        rho_s = calculateRhoSlambda(i);
                        // nbysv here is the reference glass's internal transmittance.
                        nbysv = calculateTauIxLambda(tauLambdaReference[i], rho_s);
                        secureReferenceFactor = (rho_s * (rhoOutLambdaLayer[i] - rho_s) + Math.Pow((1 - rho_s), 2));
                        // Zero divisors are replaced by 1, so a zero tau in the reference does not
                        // cause a division by zero.
                        nbysv = nbysv != 0 ? nbysv : 1;
                        secureReferenceFactor = secureReferenceFactor != 0 ? secureReferenceFactor : 1;
                        rho_xx = rhoInLambdaLayer[i] - rho_s * Math.Pow(tauLambdaLayer[i], 2) / secureReferenceFactor;
                        rho_i = (rhoOutLambdaLayer[i] - rho_s) / (secureReferenceFactor * Math.Pow(nbysv, 2));
                        tau_xx = (tauLambdaLayer[i] * (1 - rho_s)) / (secureReferenceFactor * nbysv);
                        r1[i] = rho_xx;
                        r2[i] = rho_i;
                        tc[i] = tau_xx;

                        // Callers pass the same dictionary as destination and as tau result. Each
                        // wavelength's destination value is read here before tauLambdaResult[i] is
                        // overwritten below, so this order must stay.
                        nbysv = calculateTauIxLambda(taulambdaDestination[i], rho_s);
                        double tauFactor = Math.Pow(nbysv, newThickness / thickness);
                        double secureResult = (1 - rho_i * rho_s * Math.Pow(tauFactor, 2));
                        secureResult = secureResult != 0 ? secureResult : 1;
                        rhoOutLambdaResult[i] = rho_xx + (rho_s * Math.Pow(tau_xx, 2) * Math.Pow(tauFactor, 2)) / (secureResult);
                        rhoInLambdaResult[i] = rho_s + (rho_i * Math.Pow((1 - rho_s), 2) * Math.Pow(tauFactor, 2)) / secureResult;
                        tauLambdaResult[i] = (1 - rho_s) * tauFactor * tau_xx / secureResult;

                        // Clamping: a value below 0 becomes 0.01 and one above 1 becomes 0.99, so
                        // -0.02 gives 0.01 and 1.03 gives 0.99.
                        rhoOutLambdaResult[i] = rhoOutLambdaResult[i] < 0 ? 0.01 : rhoOutLambdaResult[i] > 1 ? 0.99 : rhoOutLambdaResult[i];
                        rhoInLambdaResult[i] = rhoInLambdaResult[i] < 0 ? 0.01 : rhoInLambdaResult[i] > 1 ? 0.99 : rhoInLambdaResult[i];
                        tauLambdaResult[i] = tauLambdaResult[i] < 0 ? 0.01 : tauLambdaResult[i] > 1 ? 0.99 : tauLambdaResult[i];

                    }
                    catch (Exception)
                    {
                    }
                }
            }
            
            // Smoothing runs only after every wavelength has been written.
            filterLambdaDataArray10nmSteps(ref rhoOutLambdaResult);
            filterLambdaDataArray10nmSteps(ref rhoInLambdaResult);
            filterLambdaDataArray10nmSteps(ref tauLambdaResult);

            result["r1"] = r1;
            result["r2"] = r2;
            result["tc"] = tc;

            return result;
        }

        /// <summary>
        /// Combines an outer coating with a laminate whose coated side is known. First the outer
        /// coating is isolated against tauLambdaSubstrate. Then the laminate's coated side is
        /// isolated against tauLambdaLami, the laminate without its inner coating, and the two are
        /// joined through that laminate's internal transmittance. There is no key check: a
        /// wavelength absent from any input throws inside the try and stays unchanged.
        /// </summary>
        private void coatingCalculationVSGwithInternalCoating(
            Dictionary<int, double> tauLambdaSubstrate,
            Dictionary<int, double> rhoLambdaLayer,
            Dictionary<int, double> rho_LambdaLayer,
            Dictionary<int, double> tauLambdaLayer,
            Dictionary<int, double> tauLambdaLami,
            Dictionary<int, double> rhoOutLambdaSVGwithCoating,
            Dictionary<int, double> rhoInLambdaSVGwithCoating,
            Dictionary<int, double> tauLambdaSVGwithCoating,
            ref Dictionary<int, double> tauLambdaResult,
            ref Dictionary<int, double> rhoOutLambdaResult,
            ref Dictionary<int, double> rhoInLambdaResult)
        {

            double secureReferenceFactor = 0;
            double nbysv = 0;
            double rho_s = 0;
            double rho_i = 0;
            double rho_xx = 0;
            double tau_xx = 0;
            double r1_2 = 0;
            double r2_2 = 0;
            double tc_2 = 0;
            int start = 300;
            int end = 2500;
            int stepWidth = 10;

            for (int i = start; i <= end; i += stepWidth)
            {
                try
                {
                    // calculate coating substrate
                    rho_s = calculateRhoSlambda(i);
                    nbysv = calculateTauIxLambda(tauLambdaSubstrate[i], rho_s);
                    nbysv = !nbysv.Equals(0) ? nbysv : 1;

                    //calculate coating relative to coatingSubstrateArray
                    secureReferenceFactor = (rho_s * (rhoLambdaLayer[i] - rho_s) + Math.Pow((1 - rho_s), 2));
                    secureReferenceFactor = !secureReferenceFactor.Equals(0) ? secureReferenceFactor : 1;
                    rho_xx = rho_LambdaLayer[i] - rho_s * Math.Pow(tauLambdaLayer[i], 2) / secureReferenceFactor;
                    rho_i = (rhoLambdaLayer[i] - rho_s) / (secureReferenceFactor * Math.Pow(nbysv, 2));
                    tau_xx = (tauLambdaLayer[i] * (1 - rho_s)) / (secureReferenceFactor * nbysv);

                    // calculate coating2 relative to coatingSubstrateArray
                    nbysv = calculateTauIxLambda(tauLambdaLami[i], rho_s);
                    // From here on, nbysv is the laminate's internal transmittance, used for the
                    // second isolation and for the final combination.
                    nbysv = !nbysv.Equals(0) ? nbysv : 1;

                    secureReferenceFactor = (rho_s * (rhoOutLambdaSVGwithCoating[i] - rho_s) + Math.Pow((1 - rho_s), 2));
                    secureReferenceFactor = !secureReferenceFactor.Equals(0) ? secureReferenceFactor : 1;


                    r1_2 = rhoInLambdaSVGwithCoating[i] - rho_s * Math.Pow(tauLambdaSVGwithCoating[i], 2) / secureReferenceFactor;
                    r2_2 = (rhoOutLambdaSVGwithCoating[i] - rho_s) / (secureReferenceFactor * Math.Pow(nbysv, 2));
                    tc_2 = tauLambdaSVGwithCoating[i] * (1.0 - rho_s) / (secureReferenceFactor * nbysv);

                    // calculate final coating result in every direction
                    double resultReferenceDivisor = (1 - r2_2 * rho_i * Math.Pow(nbysv, 2));

                    // resultReferenceDivisor accounts for light going back and forth between the
                    // outer coating and the laminate's coated side.
                    double rhoOut_final = rho_xx + r1_2 * Math.Pow(tau_xx, 2) * Math.Pow(nbysv, 2) / resultReferenceDivisor;
                    double rhoIn_final = r2_2 + rho_i * Math.Pow(tc_2, 2) * Math.Pow(nbysv, 2) / resultReferenceDivisor;
                    double tau_final = tc_2 * nbysv * tau_xx / resultReferenceDivisor;

                    rhoOutLambdaResult[i] = rhoOut_final;
                    rhoInLambdaResult[i] = rhoIn_final;
                    tauLambdaResult[i] = tau_final;
                }
                catch (Exception)
                {

                }
            }

            generateCSV(tauLambdaResult, rhoOutLambdaResult, rhoInLambdaResult);
            // All three results are smoothed after the loop, with the same filter as the other
            // coating routines.
            filterLambdaDataArray10nmSteps(ref rhoOutLambdaResult);
            filterLambdaDataArray10nmSteps(ref rhoInLambdaResult);
            filterLambdaDataArray10nmSteps(ref tauLambdaResult);
            generateCSV(tauLambdaResult, rhoOutLambdaResult, rhoInLambdaResult);
        }

        /// <summary>
        /// Two-coating version. It isolates the left coating against reference 1 and the right
        /// coating against reference 2, then places them on either side of the destination glass,
        /// whose internal transmittance is raised to newThickness/thickness. Unlike the one-coating
        /// version, the results are smoothed but not clamped, and nothing is returned.
        /// </summary>
        private void coatingCalculation(Dictionary<int, double> tauLambdaLayer1, Dictionary<int, double> rhoOutLambdaLayer1, Dictionary<int, double> rhoInLambdaLayer1, Dictionary<int, double> tauLambdaReference1, Dictionary<int, double> rhoOutLambdaReference1, Dictionary<int, double> rhoInLambdaReference1, Dictionary<int, double> tauLambdaLayer2, Dictionary<int, double> rhoOutLambdaLayer2, Dictionary<int, double> rhoInLambdaLayer2, Dictionary<int, double> tauLambdaReference2, Dictionary<int, double> rhoOutLambdaReference2, Dictionary<int, double> rhoInLambdaReference2, Dictionary<int, double> taulambdaDestination, double newThickness, double thickness, ref Dictionary<int, double> tauLambdaResult, ref Dictionary<int, double> rhoOutLambdaResult, ref Dictionary<int, double> rhoInLambdaResult)
        {
            Dictionary<int, double> r1 = new Dictionary<int, double>();
            Dictionary<int, double> r2 = new Dictionary<int, double>();
            Dictionary<int, double> tc = new Dictionary<int, double>();
            Dictionary<int, double> r1_2 = new Dictionary<int, double>();
            Dictionary<int, double> r2_2 = new Dictionary<int, double>();
            Dictionary<int, double> tc_2 = new Dictionary<int, double>();

            int start = 300;
            int end = 2500;
            int stepWidth = 10;
            double secureReferenceFactor = 0;
            double nbysv = 0;
            double rho_s = 0;

            for (int i = start; i <= end; i += stepWidth)
            {
                if (tauLambdaReference1.ContainsKey(i) && tauLambdaReference2.ContainsKey(i) && rhoOutLambdaLayer1.ContainsKey(i) && rhoInLambdaLayer1.ContainsKey(i) && tauLambdaLayer1.ContainsKey(i) && rhoOutLambdaLayer2.ContainsKey(i) && rhoInLambdaLayer2.ContainsKey(i) && tauLambdaLayer2.ContainsKey(i) && taulambdaDestination.ContainsKey(i))
                {
                    try
                    {
                        rho_s = calculateRhoSlambda(i);
                        nbysv = calculateTauIxLambda(tauLambdaReference1[i], rho_s);
                        secureReferenceFactor = (rho_s * (rhoOutLambdaLayer1[i] - rho_s) + Math.Pow((1 - rho_s), 2));
                        nbysv = nbysv != 0 ? nbysv : 1;
                        secureReferenceFactor = secureReferenceFactor != 0 ? secureReferenceFactor : 1;
                        r1[i] = rhoInLambdaLayer1[i] - rho_s * Math.Pow(tauLambdaLayer1[i], 2) / secureReferenceFactor;
                        r2[i] = (rhoOutLambdaLayer1[i] - rho_s) / (secureReferenceFactor * Math.Pow(nbysv, 2));
                        tc[i] = (tauLambdaLayer1[i] * (1 - rho_s)) / (secureReferenceFactor * nbysv);



                        nbysv = calculateTauIxLambda(tauLambdaReference2[i], rho_s);
                        secureReferenceFactor = (rho_s * (rhoOutLambdaLayer2[i] - rho_s) + Math.Pow((1 - rho_s), 2));
                        nbysv = nbysv != 0 ? nbysv : 1;
                        secureReferenceFactor = secureReferenceFactor != 0 ? secureReferenceFactor : 1;
                        r1_2[i] = rhoInLambdaLayer2[i] - rho_s * Math.Pow(tauLambdaLayer2[i], 2) / secureReferenceFactor;
                        r2_2[i] = (rhoOutLambdaLayer2[i] - rho_s) / (secureReferenceFactor * Math.Pow(nbysv, 2));
                        tc_2[i] = (tauLambdaLayer2[i] * (1 - rho_s)) / (secureReferenceFactor * nbysv);


                        nbysv = calculateTauIxLambda(taulambdaDestination[i], rho_s);
                        double tauFactor = Math.Pow(nbysv, newThickness / thickness);
                        // Divisor for repeated reflection between the two coatings across the
                        // glass; a zero value becomes 1.
                        secureReferenceFactor = (1 - r2_2[i] * r2[i] * Math.Pow(tauFactor, 2));
                        secureReferenceFactor = secureReferenceFactor != 0 ? secureReferenceFactor : 1;
                        rhoOutLambdaResult[i] = r1[i] + r2_2[i] * Math.Pow(tc[i], 2) * Math.Pow(tauFactor, 2) / secureReferenceFactor;
                        rhoInLambdaResult[i] = r1_2[i] + r2[i] * Math.Pow(tc_2[i], 2) * Math.Pow(tauFactor, 2) / secureReferenceFactor;
                        tauLambdaResult[i] = tc_2[i] * tauFactor * tc[i] / secureReferenceFactor;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            filterLambdaDataArray10nmSteps(ref rhoOutLambdaResult);
            filterLambdaDataArray10nmSteps(ref rhoInLambdaResult);
            filterLambdaDataArray10nmSteps(ref tauLambdaResult);
        }

        /// <summary>
        /// Optics of a glass–film–glass laminate. For each glass, surface reflectance and internal
        /// transmittance are recovered from its tau and rhoOut by solving two quadratics. The
        /// film's tau and any one inner coating's r1, r2 and t are then combined across the
        /// glasses. Uncoated laminates take tau1, r1s and r2s; coated ones take tauD, rho1D and
        /// rho_1D, with negatives set to 0 and, for a face-2 coating, the reflectances swapped.
        /// </summary>
        private Dictionary<string, Dictionary<int, double>> calculateVSG(
            Dictionary<int, double> tauLambda1Float,
            Dictionary<int, double> rhoOutLambda1Float,
            Dictionary<int, double> rhoInLambda1Float,
            Dictionary<int, double> tauLambda2Float,
            Dictionary<int, double> rhoOutLambda2Float,
            Dictionary<int, double> rhoInLambda2Float,
            Dictionary<int, double> tauLambdaInterlayer,
            Dictionary<int, double> r1Lambda2,
            Dictionary<int, double> r2Lambda2,
            Dictionary<int, double> tCLambda2,
            Dictionary<int, double> r1Lambda3,
            Dictionary<int, double> r2Lambda3,
            Dictionary<int, double> tCLambda3,
            bool coatingPosition2,
            bool coatingPosition3)
        {
            Dictionary<string, Dictionary<int, double>> result = new Dictionary<string, Dictionary<int, double>>();
            double p, q, r;

            Dictionary<int, double> r11 = new Dictionary<int, double>();
            Dictionary<int, double> r12 = new Dictionary<int, double>();
            Dictionary<int, double> p11 = new Dictionary<int, double>();

            Dictionary<int, double> r21 = new Dictionary<int, double>();
            Dictionary<int, double> r22 = new Dictionary<int, double>();
            Dictionary<int, double> p21 = new Dictionary<int, double>();

            Dictionary<int, double> r1s = new Dictionary<int, double>();
            Dictionary<int, double> r2s = new Dictionary<int, double>();
            Dictionary<int, double> tau1 = new Dictionary<int, double>();
            Dictionary<int, double> tauD = new Dictionary<int, double>();
            Dictionary<int, double> rho1D = new Dictionary<int, double>();
            Dictionary<int, double> rho_1D = new Dictionary<int, double>();

            Dictionary<int, double> tauT = new Dictionary<int, double>();
            Dictionary<int, double> rhoT = new Dictionary<int, double>();
            Dictionary<int, double> rho_T = new Dictionary<int, double>();

            // Face-2 data take priority over face-3 data; with no coating, empty dictionaries are
            // used.
            Dictionary<int, double> r1 = coatingPosition2 ? r1Lambda2 : coatingPosition3 ? r1Lambda3 : new Dictionary<int, double>();
            Dictionary<int, double> r2 = coatingPosition2 ? r2Lambda2 : coatingPosition3 ? r2Lambda3 : new Dictionary<int, double>();
            Dictionary<int, double> t = coatingPosition2 ? tCLambda2 : coatingPosition3 ? tCLambda3 : new Dictionary<int, double>();

            int start = 300;
            int end = 2500;
            int stepWidth = 10;

            for (int i = start; i <= end; i += stepWidth)
            {
                if (tauLambda1Float.ContainsKey(i) && rhoOutLambda1Float.ContainsKey(i) && tauLambda2Float.ContainsKey(i) && rhoOutLambda2Float.ContainsKey(i) && tauLambdaInterlayer.ContainsKey(i))
                {
                    try
                    {                        
                        // Wavelengths absent from the coating data default to 1, written into the
                        // dictionaries passed in. Only the coated formulas read these values.
                        if (!r1.ContainsKey(i)) 
                        {
                            r1[i] = 1;
                        }
                        if (!r2.ContainsKey(i))
                        {
                            r2[i] = 1;
                        }
                        if (!t.ContainsKey(i))
                        {
                            t[i] = 1;
                        }
                        // The surface reflectance r11 is the smaller root of p·x² + q·x + r = 0,
                        // built from tau and rho. For example, tau 0.9 and rho 0.08 give p 1.92, q
                        // ≈ -1.9636, r 0.08 and r11 ≈ 0.0425.
                        p = 2 - rhoOutLambda1Float[i];
                        q = Math.Pow(rhoOutLambda1Float[i], 2) - Math.Pow(tauLambda1Float[i], 2) - 2 * rhoOutLambda1Float[i] - 1;
                        r = rhoOutLambda1Float[i];
                        r11[i] = p.Equals(0) ? 0 : (-q - Math.Sqrt(Math.Pow(q, 2) - 4 * p * r)) / (2 * p);
                        r12[i] = 1 - r11[i];

                        // The internal transmittance p11 comes from a second quadratic in r11. In
                        // the same example it is about 0.98, and (1 - r11)²·p11 / (1 - r11²·p11²)
                        // gives back tau 0.9.
                        p = tauLambda1Float[i] * Math.Pow(r11[i], 2);
                        q = Math.Pow(1 - r11[i], 2);
                        r = -tauLambda1Float[i];
                        p11[i] = p.Equals(0) ? 0 : (-q + Math.Sqrt(Math.Pow(q, 2) - 4 * p * r)) / (2 * p);

                        p = 2 - rhoOutLambda2Float[i];
                        q = Math.Pow(rhoOutLambda2Float[i], 2) - Math.Pow(tauLambda2Float[i], 2) - 2 * rhoOutLambda2Float[i] - 1;
                        r = rhoOutLambda2Float[i];
                        r21[i] = p.Equals(0) ? 0 : (-q - Math.Sqrt(Math.Pow(q, 2) - 4 * p * r)) / (2 * p);
                        r22[i] = 1 - r21[i];

                        p = tauLambda2Float[i] * Math.Pow(r21[i], 2);
                        q = Math.Pow(1 - r21[i], 2);
                        r = -tauLambda2Float[i];
                        p21[i] = p.Equals(0) ? 0 : (-q + Math.Sqrt(Math.Pow(q, 2) - 4 * p * r)) / (2 * p);

                        // Coated case: the product of surface transmittances, internal
                        // transmittances, film tau and coating t, divided by the
                        // repeated-reflection term that also appears under rho1D and rho_1D.
                        tauD[i] = (r12[i] * p11[i] * tauLambdaInterlayer[i] * t[i] * p21[i] * r22[i])
                            / ((1 - r11[i]*Math.Pow(p11[i],2)*Math.Pow(tauLambdaInterlayer[i],2)*r1[i])*(1-r2[i]*Math.Pow(p21[i],2)*r21[i])-r11[i]*Math.Pow(p11[i],2)*Math.Pow(tauLambdaInterlayer[i],2)*Math.Pow(t[i],2)*Math.Pow(p21[i],2)*r21[i]);

                        rho1D[i] = r11[i] + (Math.Pow(r22[i], 2) * Math.Pow(p11[i], 2) * Math.Pow(tauLambdaInterlayer[i], 2) * r1[i]*(1-r2[i]*Math.Pow(p21[i],2)*r21[i]) + Math.Pow(r12[i], 2) * Math.Pow(p11[i], 2) * Math.Pow(tauLambdaInterlayer[i], 2) * Math.Pow(t[i], 2) * Math.Pow(p21[i], 2) * r21[i])
                            / ((1 - r11[i] * Math.Pow(p11[i], 2) * Math.Pow(tauLambdaInterlayer[i], 2) * r1[i]) * (1 - r2[i] * Math.Pow(p21[i], 2) * r21[i]) - r11[i] * Math.Pow(p11[i], 2) * Math.Pow(tauLambdaInterlayer[i], 2) * Math.Pow(t[i], 2) * Math.Pow(p21[i], 2) * r21[i]);

                        rho_1D[i] = r21[i] + (Math.Pow(r22[i], 2) * Math.Pow(p21[i], 2) * r2[i] * (1 - r11[i] * Math.Pow(p11[i], 2) * Math.Pow(tauLambdaInterlayer[i], 2) * r1[i])
                            + Math.Pow(r22[i], 2) * Math.Pow(p11[i], 2) * Math.Pow(tauLambdaInterlayer[i], 2) * Math.Pow(t[i], 2) * Math.Pow(p21[i], 2) * r11[i])
                            / ((1 - r11[i] * Math.Pow(p11[i], 2) * Math.Pow(tauLambdaInterlayer[i], 2) * r1[i]) * (1 - r2[i] * Math.Pow(p21[i], 2) * r21[i]) - r11[i] * Math.Pow(p11[i], 2) * Math.Pow(tauLambdaInterlayer[i], 2) * Math.Pow(t[i], 2) * Math.Pow(p21[i], 2) * r21[i]);

                        // Uncoated case: only the two glasses and the film, with a single
                        // reflection term.
                        tau1[i] = (r12[i] * p11[i] * tauLambdaInterlayer[i] * p21[i] * r22[i])
                            / (1 - r11[i] * Math.Pow(p11[i] * tauLambdaInterlayer[i] * p21[i], 2) * r21[i]);

                        r1s[i] = r11[i] + Math.Pow(r12[i], 2) * Math.Pow(p11[i] * tauLambdaInterlayer[i] * p21[i], 2) * r21[i] / (1 - r11[i] * Math.Pow(p11[i] * tauLambdaInterlayer[i] * p21[i], 2) * r21[i]);
                        r2s[i] = r21[i] + r11[i] * Math.Pow(p11[i] * tauLambdaInterlayer[i] * p21[i], 2) * Math.Pow(r22[i], 2) / (1 - r11[i] * Math.Pow(p11[i] * tauLambdaInterlayer[i] * p21[i], 2) * r21[i]);
                    }
                    catch (Exception)
                    {                        
                    }                    
                }

                // decide if coating is at position 2 or 3 and set values correctly
                try
                {
                    // This block runs for every wavelength, even when the one above was skipped.
                    // The absent keys then throw, and the empty catch leaves that wavelength out
                    // of the result.
                    if (coatingPosition2)
                    {
                        // A face-2 coating stores rho_1D as rhoT and rho1D as rho_T; a face-3
                        // coating keeps them in place.
                        if (rho_1D[i] > 0)
                        {
                            rhoT[i] = rho_1D[i];
                        }
                        else
                        {
                            rhoT[i] = 0;
                        }
                        if (rho1D[i] > 0)
                        {
                            rho_T[i] = rho1D[i];
                        }
                        else
                        {
                            rho_T[i] = 0;
                        }
                    }
                    else if (coatingPosition3)
                    {
                        if (rho1D[i] > 0)
                        {
                            rhoT[i] = rho1D[i];                                
                        }
                        else
                        {
                            rhoT[i] = 0;
                        }
                        if (rho_1D[i] > 0)
                        {
                            rho_T[i] = rho_1D[i];                                
                        }
                        else
                        {
                            rho_T[i] = 0;
                        }
                    }
                    else
                    {
                        rhoT[i] = r1s[i];
                        rho_T[i] = r2s[i];
                    }

                    if (coatingPosition2 || coatingPosition3)
                    {
                        if (tauD[i] > 0)
                        {
                            tauT[i] = tauD[i];
                        }
                        else
                        {
                            tauT[i] = 0;
                        }
                    }
                    else
                    {
                        tauT[i] = tau1[i];
                    }
                }
                catch (Exception)
                {

                }
            }
            result["tauT"] = tauT;
            result["rhoT"] = rhoT;
            result["rho_T"] = rho_T;

            return result;
        }

        /// <summary>
        /// Colour values on a 10 nm grid. It sums tristimulus values for illuminants A, C and D65
        /// with both observers, scales them so the illuminant's Y is 100, and converts each row
        /// with calculateColorValueRow. It indexes the spectra directly, so every 10 nm wavelength
        /// from 380 to 780 must exist. Outside reflection rows use rhoOut and inside ones rhoIn;
        /// the transmission rows are shared.
        /// </summary>
        private void calculateColorValues(Dictionary<int, double> tauLambda, Dictionary<int, double> rhoOutLambda, Dictionary<int, double> rhoInLambda)
        {
            ColorValues.ValueRow outsideTau_A = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_A = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_A_ = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideTau_C = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_C = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_C_ = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideTau_D65 = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_D65 = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_D65_ = new ColorValues.ValueRow();

            double sum_ = 0;
            double sum1 = 0;
            double sum65 = 0;
            
            ColorValues.ValueRow outsideTau_A10Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_A10Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_A_10Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideTau_C10Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_C10Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_C_10Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideTau_D6510Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_D6510Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_D6510Degree_ = new ColorValues.ValueRow();

            double sum_10 = 0;
            double sum1_10 = 0;
            double sum6510 = 0;

            int start = 380;
            int end = 780;
            int stepWidth = 10;
            for (int i = start; i <= end; i += stepWidth)
            {                
                //calculate 2 Degree Values
                sum_ += mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y;
                outsideTau_A.X += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * tauLambda[i]);
                outsideTau_A.Y += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * tauLambda[i]);
                outsideTau_A.Z += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * tauLambda[i]);
                outsideRho_A.X += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * rhoOutLambda[i]);
                outsideRho_A.Y += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * rhoOutLambda[i]);
                outsideRho_A.Z += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * rhoOutLambda[i]);
                outsideRho_A_.X += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * rhoInLambda[i]);
                outsideRho_A_.Y += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * rhoInLambda[i]);
                outsideRho_A_.Z += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * rhoInLambda[i]);

                sum1 += mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y;
                outsideTau_C.X += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * tauLambda[i]);
                outsideTau_C.Y += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * tauLambda[i]);
                outsideTau_C.Z += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * tauLambda[i]);
                outsideRho_C.X += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * rhoOutLambda[i]);
                outsideRho_C.Y += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * rhoOutLambda[i]);
                outsideRho_C.Z += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * rhoOutLambda[i]);
                outsideRho_C_.X += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * rhoInLambda[i]);
                outsideRho_C_.Y += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * rhoInLambda[i]);
                outsideRho_C_.Z += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * rhoInLambda[i]);

                sum65 += mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y;
                outsideTau_D65.X += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * tauLambda[i]);
                outsideTau_D65.Y += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * tauLambda[i]);
                outsideTau_D65.Z += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * tauLambda[i]);
                outsideRho_D65.X += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * rhoOutLambda[i]);
                outsideRho_D65.Y += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * rhoOutLambda[i]);
                outsideRho_D65.Z += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * rhoOutLambda[i]);
                outsideRho_D65_.X += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * rhoInLambda[i]);
                outsideRho_D65_.Y += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * rhoInLambda[i]);
                outsideRho_D65_.Z += (mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * rhoInLambda[i]);
                

                // calculate 10 Degree Values
                sum_10 += mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y;
                outsideTau_A10Degree.X += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * tauLambda[i]);
                outsideTau_A10Degree.Y += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * tauLambda[i]);
                outsideTau_A10Degree.Z += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * tauLambda[i]);
                outsideRho_A10Degree.X += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * rhoOutLambda[i]);
                outsideRho_A10Degree.Y += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * rhoOutLambda[i]);
                outsideRho_A10Degree.Z += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * rhoOutLambda[i]);
                outsideRho_A_10Degree.X += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * rhoInLambda[i]);
                outsideRho_A_10Degree.Y += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * rhoInLambda[i]);
                outsideRho_A_10Degree.Z += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * rhoInLambda[i]);

                sum1_10 += mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y;
                outsideTau_C10Degree.X += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * tauLambda[i]);
                outsideTau_C10Degree.Y += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * tauLambda[i]);
                outsideTau_C10Degree.Z += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * tauLambda[i]);
                outsideRho_C10Degree.X += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * rhoOutLambda[i]);
                outsideRho_C10Degree.Y += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * rhoOutLambda[i]);
                outsideRho_C10Degree.Z += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * rhoOutLambda[i]);
                outsideRho_C_10Degree.X += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * rhoInLambda[i]);
                outsideRho_C_10Degree.Y += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * rhoInLambda[i]);
                outsideRho_C_10Degree.Z += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * rhoInLambda[i]);

                sum6510 += mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y;
                outsideTau_D6510Degree.X += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * tauLambda[i]);
                outsideTau_D6510Degree.Y += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * tauLambda[i]);
                outsideTau_D6510Degree.Z += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * tauLambda[i]);
                outsideRho_D6510Degree.X += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * rhoOutLambda[i]);
                outsideRho_D6510Degree.Y += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * rhoOutLambda[i]);
                outsideRho_D6510Degree.Z += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * rhoOutLambda[i]);
                outsideRho_D6510Degree_.X += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).x * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * rhoInLambda[i]);
                outsideRho_D6510Degree_.Y += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * rhoInLambda[i]);
                outsideRho_D6510Degree_.Z += (mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).z * mReferenceValues.GetS_D65_EN410ItemFromLambda(i).S_D65 * rhoInLambda[i]);
            }

            // Normieren auf 100 bzw k =100
            sum_ = 100 / sum_;
            // sum_ now holds k = 100 / Σ S·ȳ, so a value of 1 at every wavelength gives Y = 100.
            outsideTau_A = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("A"), outsideTau_A, sum_);
            outsideRho_A = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("A"), outsideRho_A, sum_);
            outsideRho_A_ = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("A"), outsideRho_A_, sum_);
            sum1 = 100 / sum1;
            outsideTau_C = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("C"), outsideTau_C, sum1);
            outsideRho_C = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("C"), outsideRho_C, sum1);
            outsideRho_C_ = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("C"), outsideRho_C_, sum1);
            sum65 = 100 / sum65;
            outsideTau_D65 = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("D65"), outsideTau_D65, sum65);
            outsideRho_D65 = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("D65"), outsideRho_D65, sum65);
            outsideRho_D65_ = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("D65"), outsideRho_D65_, sum65);

            // 10 Degree values
            sum_10 = 100 / sum_10;
            outsideTau_A10Degree = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("A"), outsideTau_A10Degree, sum_10);
            outsideRho_A10Degree = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("A"), outsideRho_A10Degree, sum_10);
            outsideRho_A_10Degree = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("A"), outsideRho_A_10Degree, sum_10);
            sum1_10 = 100 / sum1_10;
            outsideTau_C10Degree = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("C"), outsideTau_C10Degree, sum1_10);
            outsideRho_C10Degree = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("C"), outsideRho_C10Degree, sum1_10);
            outsideRho_C_10Degree = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("C"), outsideRho_C_10Degree, sum1_10);
            sum6510 = 100 / sum6510;
            outsideTau_D6510Degree = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("D65"), outsideTau_D6510Degree, sum6510);
            outsideRho_D6510Degree = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("D65"), outsideRho_D6510Degree, sum6510);
            outsideRho_D6510Degree_ = calculateColorValueRow(mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType("D65"), outsideRho_D6510Degree_, sum6510);

            // build colorvalues protocol object            
            ColorValues.IlluminationSide colorValues = new ColorValues.IlluminationSide();
            // illuminatA collects the transmission rows (T) and illuminatC the reflection rows
            // (Rl), one row per illuminant A, C and D65.
            ColorValues.FieldOfView degree2 = new ColorValues.FieldOfView();
            ColorValues.Illuminant illuminatA = new ColorValues.Illuminant();
            ColorValues.Illuminant illuminatC = new ColorValues.Illuminant();
            illuminatA.A = outsideTau_A;
            illuminatC.A = outsideRho_A;
            illuminatA.C = outsideTau_C;
            illuminatC.C = outsideRho_C;
            illuminatA.D65 = outsideTau_D65;
            illuminatC.D65 = outsideRho_D65;
            degree2.T = illuminatA;
            degree2.Rl = illuminatC;
            colorValues.observer2degree = degree2;
            mResult.ColorValues.Outside = colorValues;

            // 10 degree values
            ColorValues.FieldOfView degree10 = new ColorValues.FieldOfView();
            // The 10° rows go into the same IlluminationSide object, which is assigned to Outside
            // again.
            illuminatA = new ColorValues.Illuminant();
            illuminatC = new ColorValues.Illuminant();
            illuminatA.A = outsideTau_A10Degree;
            illuminatC.A = outsideRho_A10Degree;
            illuminatA.C = outsideTau_C10Degree;
            illuminatC.C = outsideRho_C10Degree;
            illuminatA.D65 = outsideTau_D6510Degree;
            illuminatC.D65 = outsideRho_D6510Degree;
            degree10.T = illuminatA;
            degree10.Rl = illuminatC;
            colorValues.observer10degree = degree10;
            mResult.ColorValues.Outside = colorValues;

            // Inside view: the same transmission rows, with the inside reflectance rows.
            colorValues = new ColorValues.IlluminationSide();
            degree2 = new ColorValues.FieldOfView();
            illuminatA = new ColorValues.Illuminant();
            illuminatC = new ColorValues.Illuminant();
            illuminatA.A = outsideTau_A;
            illuminatC.A = outsideRho_A_;
            illuminatA.C = outsideTau_C;
            illuminatC.C = outsideRho_C_;
            illuminatA.D65 = outsideTau_D65;
            illuminatC.D65 = outsideRho_D65_;
            degree2.T = illuminatA;
            degree2.Rl = illuminatC;
            colorValues.observer2degree = degree2;
            mResult.ColorValues.Inside = colorValues;

            degree10 = new ColorValues.FieldOfView();
            illuminatA = new ColorValues.Illuminant();
            illuminatC = new ColorValues.Illuminant();
            illuminatA.A = outsideTau_A10Degree;
            illuminatC.A = outsideRho_A_10Degree;
            illuminatA.C = outsideTau_C10Degree;
            illuminatC.C = outsideRho_C_10Degree;
            illuminatA.D65 = outsideTau_D6510Degree;
            illuminatC.D65 = outsideRho_D6510Degree_;
            degree10.T = illuminatA;
            degree10.Rl = illuminatC;
            colorValues.observer10degree = degree10;
            mResult.ColorValues.Inside = colorValues;
        }

        /// <summary>
        /// Scales a tristimulus row by k and adds the chromaticity x, y, z and the CIELAB values
        /// against the given white point. Ratios above 0.008856 take the cube root; smaller ones
        /// use 7.787·t + 16/116. A Y equal to the white point's Y gives L* = 100, and equal ratios
        /// on all three axes give a* = b* = 0.
        /// </summary>
        private ColorValues.ValueRow calculateColorValueRow(Normalized_Colorvalues2_DIN5033Item normfarbwerte, ColorValues.ValueRow row, double k)
        {
            row.X = k * row.X;
            row.Y = k * row.Y;
            row.Z = k * row.Z;


            row.x = row.X / (row.X + row.Y + row.Z);
            row.y = row.Y / (row.X + row.Y + row.Z);
            row.z = 1.0 - row.x - row.y;

            double termX = row.X / normfarbwerte.Xw;
            double termY = row.Y / normfarbwerte.Yw;
            double termZ = row.Z / normfarbwerte.Zw;

            // At a ratio of 0 the linear branch gives 16/116, so L* is 0 for Y = 0.
            if (termX > 0.008856)
            {
                termX = Math.Pow(termX, 1.0 / 3.0);
            }
            else
            {
                termX = 7.787 * termX + 16.0 / 116.0;
            }

            if (termY > 0.008856)
            {
                termY = Math.Pow(termY, 1.0 / 3.0);
            }
            else
            {
                termY = 7.787 * termY + 16.0 / 116.0;
            }

            if (termZ > 0.008856)
            {
                termZ = Math.Pow(termZ, 1.0 / 3.0);
            }
            else
            {
                termZ = 7.787 * termZ + 16.0 / 116.0;
            }

            row.Lasterisk = 116 * termY - 16;
            row.aAsterisk = 500 * (termX - termY);
            row.bAsterisk = 200 * (termY - termZ);

            return row;
        }

        /// <summary>
        /// Colour values used by calculate, on the 5 nm grid. For A, C and D65 and both observers
        /// it builds rows for transmission, outside reflection (rhoOutLambda) and inside reflection
        /// (rhoInLambdaMirrored), then stores them as Outside and Inside. Each row goes through
        /// calculateXYZ, calculateLab, calculatexyz and rounding. The inputs must contain every 5
        /// nm wavelength from 380 to 780, or calculateXYZ throws out of calculate.
        /// </summary>
        private void calculateColorValuesWithReversedStack(Dictionary<int, double> tauLambda, Dictionary<int, double> rhoOutLambda, Dictionary<int, double> rhoInLambda, Dictionary<int, double> tauLambdaMirrored, Dictionary<int, double> rhoOutLambdaMirrored, Dictionary<int, double> rhoInLambdaMirrored)
        {
            ColorValues.ValueRow outsideTau_A = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_A = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_A_ = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideTau_C = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_C = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_C_ = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideTau_D65 = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_D65 = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_D65_ = new ColorValues.ValueRow();
            

            // Normalizing factors, one per illuminant and observer, chosen so that a perfect
            // transmitter gives Y = 100.
            double k_A_2 = calculateK("A", 2);
            double k_C_2 = calculateK("C", 2);
            double k_D6_2 = calculateK("D65", 2);

            ColorValues.ValueRow outsideTau_A10Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_A10Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_A_10Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideTau_C10Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_C10Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_C_10Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideTau_D6510Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_D6510Degree = new ColorValues.ValueRow();
            ColorValues.ValueRow outsideRho_D6510Degree_ = new ColorValues.ValueRow();

            double k_A_10 = calculateK("A", 10);
            double k_C_10 = calculateK("C", 10);
            double k_D6_10 = calculateK("D65", 10);


            // Every row passes the same four steps. calculateLab must follow calculateXYZ, and
            // rounding comes last, so Lab is computed from unrounded tristimulus values.
            outsideTau_A = calculateXYZ("A", 2, k_A_2, tauLambda, outsideTau_A);
            outsideTau_A = calculateLab("A", 2, outsideTau_A);
            outsideTau_A = calculatexyz(outsideTau_A);
            outsideTau_A = roundRowValues(outsideTau_A);
            outsideRho_A = calculateXYZ("A", 2, k_A_2, rhoOutLambda, outsideRho_A);
            outsideRho_A = calculateLab("A", 2, outsideRho_A);
            outsideRho_A = calculatexyz(outsideRho_A);
            outsideRho_A = roundRowValues(outsideRho_A);
            // Inside reflectance is taken from the reverse-stack dictionary.
            outsideRho_A_ = calculateXYZ("A", 2, k_A_2, rhoInLambdaMirrored, outsideRho_A_);
            outsideRho_A_ = calculateLab("A", 2, outsideRho_A_);
            outsideRho_A_ = calculatexyz(outsideRho_A_);
            outsideRho_A_ = roundRowValues(outsideRho_A_);


            outsideTau_C = calculateXYZ("C", 2, k_C_2, tauLambda, outsideTau_C);
            outsideTau_C = calculateLab("C", 2, outsideTau_C);
            outsideTau_C = calculatexyz(outsideTau_C);
            outsideTau_C = roundRowValues(outsideTau_C);
            outsideRho_C = calculateXYZ("C", 2, k_C_2, rhoOutLambda, outsideRho_C);
            outsideRho_C = calculateLab("C", 2, outsideRho_C);
            outsideRho_C = calculatexyz(outsideRho_C);
            outsideRho_C = roundRowValues(outsideRho_C);
            outsideRho_C_ = calculateXYZ("C", 2, k_C_2, rhoInLambdaMirrored, outsideRho_C_);
            outsideRho_C_ = calculateLab("C", 2, outsideRho_C_);
            outsideRho_C_ = calculatexyz(outsideRho_C_);
            outsideRho_C_ = roundRowValues(outsideRho_C_);

            outsideTau_D65 = calculateXYZ("D65", 2, k_D6_2, tauLambda, outsideTau_D65);
            outsideTau_D65 = calculateLab("D65", 2, outsideTau_D65);
            outsideTau_D65 = calculatexyz(outsideTau_D65);
            outsideTau_D65 = roundRowValues(outsideTau_D65);
            outsideRho_D65 = calculateXYZ("D65", 2, k_D6_2, rhoOutLambda, outsideRho_D65);
            outsideRho_D65 = calculateLab("D65", 2, outsideRho_D65);
            outsideRho_D65 = calculatexyz(outsideRho_D65);
            outsideRho_D65 = roundRowValues(outsideRho_D65);
            outsideRho_D65_ = calculateXYZ("D65", 2, k_D6_2, rhoInLambdaMirrored, outsideRho_D65_);
            outsideRho_D65_ = calculateLab("D65", 2, outsideRho_D65_);
            outsideRho_D65_ = calculatexyz(outsideRho_D65_);
            outsideRho_D65_ = roundRowValues(outsideRho_D65_);


            outsideTau_A10Degree = calculateXYZ("A", 10, k_A_10, tauLambda, outsideTau_A10Degree);
            outsideTau_A10Degree = calculateLab("A", 10, outsideTau_A10Degree);
            outsideTau_A10Degree = calculatexyz(outsideTau_A10Degree);
            outsideTau_A10Degree = roundRowValues(outsideTau_A10Degree);
            outsideRho_A10Degree = calculateXYZ("A", 10, k_A_10, rhoOutLambda, outsideRho_A10Degree);
            outsideRho_A10Degree = calculateLab("A", 10, outsideRho_A10Degree);
            outsideRho_A10Degree = calculatexyz(outsideRho_A10Degree);
            outsideRho_A10Degree = roundRowValues(outsideRho_A10Degree);
            outsideRho_A_10Degree = calculateXYZ("A", 10, k_A_10, rhoInLambdaMirrored, outsideRho_A_10Degree);
            outsideRho_A_10Degree = calculateLab("A", 10, outsideRho_A_10Degree);
            outsideRho_A_10Degree = calculatexyz(outsideRho_A_10Degree);
            outsideRho_A_10Degree = roundRowValues(outsideRho_A_10Degree);


            outsideTau_C10Degree = calculateXYZ("C", 10, k_C_10, tauLambda, outsideTau_C10Degree);
            outsideTau_C10Degree = calculateLab("C", 10, outsideTau_C10Degree);
            outsideTau_C10Degree = calculatexyz(outsideTau_C10Degree);
            outsideTau_C10Degree = roundRowValues(outsideTau_C10Degree);
            outsideRho_C10Degree = calculateXYZ("C", 10, k_C_10, rhoOutLambda, outsideRho_C10Degree);
            outsideRho_C10Degree = calculateLab("C", 10, outsideRho_C10Degree);
            outsideRho_C10Degree = calculatexyz(outsideRho_C10Degree);
            outsideRho_C10Degree = roundRowValues(outsideRho_C10Degree);
            outsideRho_C_10Degree = calculateXYZ("C", 10, k_C_10, rhoInLambdaMirrored, outsideRho_C_10Degree);
            outsideRho_C_10Degree = calculateLab("C", 10, outsideRho_C_10Degree);
            outsideRho_C_10Degree = calculatexyz(outsideRho_C_10Degree);
            outsideRho_C_10Degree = roundRowValues(outsideRho_C_10Degree);

            outsideTau_D6510Degree = calculateXYZ("D65", 10, k_D6_10, tauLambda, outsideTau_D6510Degree);
            outsideTau_D6510Degree = calculateLab("D65", 10, outsideTau_D6510Degree);
            outsideTau_D6510Degree = calculatexyz(outsideTau_D6510Degree);
            outsideTau_D6510Degree = roundRowValues(outsideTau_D6510Degree);
            outsideRho_D6510Degree = calculateXYZ("D65", 10, k_D6_10, rhoOutLambda, outsideRho_D6510Degree);
            outsideRho_D6510Degree = calculateLab("D65", 10, outsideRho_D6510Degree);
            outsideRho_D6510Degree = calculatexyz(outsideRho_D6510Degree);
            outsideRho_D6510Degree = roundRowValues(outsideRho_D6510Degree);
            outsideRho_D6510Degree_ = calculateXYZ("D65", 10, k_D6_10, rhoInLambdaMirrored, outsideRho_D6510Degree_);
            outsideRho_D6510Degree_ = calculateLab("D65", 10, outsideRho_D6510Degree_);
            outsideRho_D6510Degree_ = calculatexyz(outsideRho_D6510Degree_);
            outsideRho_D6510Degree_ = roundRowValues(outsideRho_D6510Degree_);


            // build colorvalues protocol object            
            ColorValues.IlluminationSide colorValues = new ColorValues.IlluminationSide();
            ColorValues.FieldOfView degree2 = new ColorValues.FieldOfView();
            ColorValues.Illuminant illuminatA = new ColorValues.Illuminant();
            ColorValues.Illuminant illuminatC = new ColorValues.Illuminant();
            illuminatA.A = outsideTau_A;
            illuminatC.A = outsideRho_A;
            illuminatA.C = outsideTau_C;
            illuminatC.C = outsideRho_C;
            illuminatA.D65 = outsideTau_D65;
            illuminatC.D65 = outsideRho_D65;
            degree2.T = illuminatA;
            degree2.Rl = illuminatC;
            colorValues.observer2degree = degree2;
            mResult.ColorValues.Outside = colorValues;

            // 10 degree values
            ColorValues.FieldOfView degree10 = new ColorValues.FieldOfView();
            illuminatA = new ColorValues.Illuminant();
            illuminatC = new ColorValues.Illuminant();
            illuminatA.A = outsideTau_A10Degree;
            illuminatC.A = outsideRho_A10Degree;
            illuminatA.C = outsideTau_C10Degree;
            illuminatC.C = outsideRho_C10Degree;
            illuminatA.D65 = outsideTau_D6510Degree;
            illuminatC.D65 = outsideRho_D6510Degree;
            degree10.T = illuminatA;
            degree10.Rl = illuminatC;
            colorValues.observer10degree = degree10;
            mResult.ColorValues.Outside = colorValues;

            colorValues = new ColorValues.IlluminationSide();
            degree2 = new ColorValues.FieldOfView();
            illuminatA = new ColorValues.Illuminant();
            illuminatC = new ColorValues.Illuminant();
            illuminatA.A = outsideTau_A;
            illuminatC.A = outsideRho_A_;
            illuminatA.C = outsideTau_C;
            illuminatC.C = outsideRho_C_;
            illuminatA.D65 = outsideTau_D65;
            illuminatC.D65 = outsideRho_D65_;
            degree2.T = illuminatA;
            degree2.Rl = illuminatC;
            colorValues.observer2degree = degree2;
            mResult.ColorValues.Inside = colorValues;

            degree10 = new ColorValues.FieldOfView();
            illuminatA = new ColorValues.Illuminant();
            illuminatC = new ColorValues.Illuminant();
            illuminatA.A = outsideTau_A10Degree;
            illuminatC.A = outsideRho_A_10Degree;
            illuminatA.C = outsideTau_C10Degree;
            illuminatC.C = outsideRho_C_10Degree;
            illuminatA.D65 = outsideTau_D6510Degree;
            illuminatC.D65 = outsideRho_D6510Degree_;
            degree10.T = illuminatA;
            degree10.Rl = illuminatC;
            colorValues.observer10degree = degree10;
            mResult.ColorValues.Inside = colorValues;
        }

        /// <summary>
        /// Rounds every field of the row to two decimals in place and returns the same object.
        /// </summary>
        private ColorValues.ValueRow roundRowValues(ColorValues.ValueRow row)
        {
            row.X = Math.Round(row.X, 2);
            row.Y = Math.Round(row.Y, 2);
            row.Z = Math.Round(row.Z, 2);
            row.Lasterisk = Math.Round(row.Lasterisk, 2);
            row.aAsterisk = Math.Round(row.aAsterisk, 2);
            row.bAsterisk = Math.Round(row.bAsterisk, 2);
            row.x = Math.Round(row.x, 2);
            row.y = Math.Round(row.y, 2);
            row.z = Math.Round(row.z, 2);
            return row;
        }

        /// <summary>
        /// k = 100 / Σ S·ȳ over 380 to 780 nm in 5 nm steps (81 points) for the named illuminant
        /// and observer; D65 comes from the DIN5033 table here. An unknown name or observer leaves
        /// the sum at 0 and returns positive infinity.
        /// </summary>
        private double calculateK(string normColor, int degree)
        {
            int start = 380;
            int end = 780;
            int stepWidth = 5;
            double kreferenz = 0;
            if (degree == 2)
            {
                switch (normColor)
                {
                    case "A":
                        for (int i = start; i <= end; i += stepWidth)
                        {
                            kreferenz += mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y;
                        }
                        break;
                    case "C":
                        for (int i = start; i <= end; i += stepWidth)
                        {
                            kreferenz += mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y;
                        }
                        break;
                    case "D65":
                        for (int i = start; i <= end; i += stepWidth)
                        {
                            kreferenz += mReferenceValues.GetS_D65_DIN5033ItemFromLambda(i).S_D65 * mReferenceValues.GetSn2_DIN5033ItemFromLambda(i).y;
                        }
                        break;
                }
            }
            if (degree == 10)
            {
                switch (normColor)
                {
                    case "A":
                        for (int i = start; i <= end; i += stepWidth)
                        {
                            kreferenz += mReferenceValues.GetS_A_DIN5033ItemFromLambda(i).S_A * mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y;
                        }
                        break;
                    case "C":
                        for (int i = start; i <= end; i += stepWidth)
                        {
                            kreferenz += mReferenceValues.GetS_C_DIN5033ItemFromLambda(i).S_C * mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y;
                        }
                        break;
                    case "D65":
                        for (int i = start; i <= end; i += stepWidth)
                        {
                            kreferenz += mReferenceValues.GetS_D65_DIN5033ItemFromLambda(i).S_D65 * mReferenceValues.GetSn10_DIN5033ItemFromLambda(i).y;
                        }
                        break;
                }
            }            
            return 100.0 / kreferenz;
        }

        /// <summary>
        /// Tristimulus values X, Y, Z = k·Σ value·S·colour-matching value at 5 nm from 380 to 780;
        /// the ×100 and /100 cancel. With a value of 1 everywhere, Y equals 100 by construction of
        /// k. Each wavelength is read with the indexer, so an absent one throws.
        /// </summary>
        private ColorValues.ValueRow calculateXYZ(string normColor, int degree, double k, Dictionary<int, double> valueLambda, ColorValues.ValueRow resultRow)
        {
            int start = 380;
            int end = 780;
            int stepWidth = 5;
            double cieSumX = 0;
            double cieSumY = 0;
            double cieSumZ = 0;
            if (degree == 2)
            {
                switch (normColor)
                {
                    case "A":
                        for (int temp = start; temp <= end; temp += stepWidth)
                        {
                            cieSumX += valueLambda[temp] * 100 * mReferenceValues.GetS_A_DIN5033ItemFromLambda(temp).S_A * mReferenceValues.GetSn2_DIN5033ItemFromLambda(temp).x;
                            cieSumY += valueLambda[temp] * 100 * mReferenceValues.GetS_A_DIN5033ItemFromLambda(temp).S_A * mReferenceValues.GetSn2_DIN5033ItemFromLambda(temp).y;
                            cieSumZ += valueLambda[temp] * 100 * mReferenceValues.GetS_A_DIN5033ItemFromLambda(temp).S_A * mReferenceValues.GetSn2_DIN5033ItemFromLambda(temp).z;
                        }
                        break;
                    case "C":
                        for (int temp = start; temp <= end; temp += stepWidth)
                        {
                            cieSumX += valueLambda[temp] * 100 * mReferenceValues.GetS_C_DIN5033ItemFromLambda(temp).S_C * mReferenceValues.GetSn2_DIN5033ItemFromLambda(temp).x;
                            cieSumY += valueLambda[temp] * 100 * mReferenceValues.GetS_C_DIN5033ItemFromLambda(temp).S_C * mReferenceValues.GetSn2_DIN5033ItemFromLambda(temp).y;
                            cieSumZ += valueLambda[temp] * 100 * mReferenceValues.GetS_C_DIN5033ItemFromLambda(temp).S_C * mReferenceValues.GetSn2_DIN5033ItemFromLambda(temp).z;
                        }
                        break;
                    case "D65":
                        for (int temp = start; temp <= end; temp += stepWidth)
                        {
                            cieSumX += valueLambda[temp] * 100 * mReferenceValues.GetS_D65_DIN5033ItemFromLambda(temp).S_D65 * mReferenceValues.GetSn2_DIN5033ItemFromLambda(temp).x;
                            cieSumY += valueLambda[temp] * 100 * mReferenceValues.GetS_D65_DIN5033ItemFromLambda(temp).S_D65 * mReferenceValues.GetSn2_DIN5033ItemFromLambda(temp).y;
                            cieSumZ += valueLambda[temp] * 100 * mReferenceValues.GetS_D65_DIN5033ItemFromLambda(temp).S_D65 * mReferenceValues.GetSn2_DIN5033ItemFromLambda(temp).z;
                        }
                        break;
                }                
            }
            if (degree == 10)
            {
                switch (normColor)
                {
                    case "A":
                        for (int temp = start; temp <= end; temp += stepWidth)
                        {
                            cieSumX += valueLambda[temp] * 100 * mReferenceValues.GetS_A_DIN5033ItemFromLambda(temp).S_A * mReferenceValues.GetSn10_DIN5033ItemFromLambda(temp).x;
                            cieSumY += valueLambda[temp] * 100 * mReferenceValues.GetS_A_DIN5033ItemFromLambda(temp).S_A * mReferenceValues.GetSn10_DIN5033ItemFromLambda(temp).y;
                            cieSumZ += valueLambda[temp] * 100 * mReferenceValues.GetS_A_DIN5033ItemFromLambda(temp).S_A * mReferenceValues.GetSn10_DIN5033ItemFromLambda(temp).z;
                        }
                        break;
                    case "C":
                        for (int temp = start; temp <= end; temp += stepWidth)
                        {
                            cieSumX += valueLambda[temp] * 100 * mReferenceValues.GetS_C_DIN5033ItemFromLambda(temp).S_C * mReferenceValues.GetSn10_DIN5033ItemFromLambda(temp).x;
                            cieSumY += valueLambda[temp] * 100 * mReferenceValues.GetS_C_DIN5033ItemFromLambda(temp).S_C * mReferenceValues.GetSn10_DIN5033ItemFromLambda(temp).y;
                            cieSumZ += valueLambda[temp] * 100 * mReferenceValues.GetS_C_DIN5033ItemFromLambda(temp).S_C * mReferenceValues.GetSn10_DIN5033ItemFromLambda(temp).z;
                        }
                        break;
                    case "D65":
                        for (int temp = start; temp <= end; temp += stepWidth)
                        {
                            cieSumX += valueLambda[temp] * 100 * mReferenceValues.GetS_D65_DIN5033ItemFromLambda(temp).S_D65 * mReferenceValues.GetSn10_DIN5033ItemFromLambda(temp).x;
                            cieSumY += valueLambda[temp] * 100 * mReferenceValues.GetS_D65_DIN5033ItemFromLambda(temp).S_D65 * mReferenceValues.GetSn10_DIN5033ItemFromLambda(temp).y;
                            cieSumZ += valueLambda[temp] * 100 * mReferenceValues.GetS_D65_DIN5033ItemFromLambda(temp).S_D65 * mReferenceValues.GetSn10_DIN5033ItemFromLambda(temp).z;
                        }
                        break;
                }                
            }
            resultRow.X = k*cieSumX / 100.0;
            resultRow.Y = k*cieSumY / 100.0;
            resultRow.Z = k*cieSumZ / 100.0;
            return resultRow;
        }

        /// <summary>
        /// CIELAB against the illuminant's white point for the given observer: L* = 116·f(Y/Yw) -
        /// 16, a* = 500·(f(X/Xw) - f(Y/Yw)), b* = 200·(f(Y/Yw) - f(Z/Zw)). f is the cube root from
        /// 0.008856 upward and 7.787·t + 16/116 below it. Y equal to Yw gives L* = 100.
        /// </summary>
        private ColorValues.ValueRow calculateLab(string normColor, int degree, ColorValues.ValueRow resultRow)
        {
            double anteil1 = 0;
            double anteil2 = 0;
            double anteil3 = 0;
            if (degree == 2)
            {
                anteil1 = resultRow.X / mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType(normColor).Xw;
                anteil2 = resultRow.Y / mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType(normColor).Yw;
                anteil3 = resultRow.Z / mReferenceValues.GetNormalized_Colorvalues2_DIN5033ItemFromLightType(normColor).Zw;
            }
            if (degree == 10)
            {
                anteil1 = resultRow.X / mReferenceValues.GetNormalized_Colorvalues10_DIN5033ItemFromLightType(normColor).Xw;
                anteil2 = resultRow.Y / mReferenceValues.GetNormalized_Colorvalues10_DIN5033ItemFromLightType(normColor).Yw;
                anteil3 = resultRow.Z / mReferenceValues.GetNormalized_Colorvalues10_DIN5033ItemFromLightType(normColor).Zw;
            }

            if (anteil1 < 0.008856)
            {
                anteil1 = 7.787 * anteil1 + 16.0 / 116.0;
            }
            else
            {
                anteil1 = Math.Pow(anteil1, 1.0 / 3.0);
            }

            if (anteil2 < 0.008856)
            {
                anteil2 = 7.787 * anteil2 + 16.0 / 116.0;
            }
            else
            {
                anteil2 = Math.Pow(anteil2, 1.0 / 3.0);
            }

            if (anteil3 < 0.008856)
            {
                anteil3 = 7.787 * anteil3 + 16.0 / 116.0;
            }
            else
            {
                anteil3 = Math.Pow(anteil3, 1.0 / 3.0);
            }

            resultRow.Lasterisk = 116.0 * (anteil2) - 16.0;
            resultRow.aAsterisk = 500.0 * (anteil1 - anteil2);
            resultRow.bAsterisk = 200.0 * (anteil2 - anteil3);
            return resultRow;
        }

        /// <summary>
        /// Chromaticity coordinates from X, Y and Z, with z = 1 - x - y; a row with all three at
        /// zero gives NaN.
        /// </summary>
        private ColorValues.ValueRow calculatexyz(ColorValues.ValueRow resultRow)
        {
            resultRow.x = resultRow.X / (resultRow.X + resultRow.Y + resultRow.Z);
            resultRow.y = resultRow.Y / (resultRow.X + resultRow.Y + resultRow.Z);
            resultRow.z = 1.0 - resultRow.x - resultRow.y;
            return resultRow;
        }

        /// <summary>
        /// Rebuilds a measurement on the 10 nm grid produced by normalizeData. The three spectra
        /// share the same source keys, so they land on the same grid points; the keys come from the
        /// tau result.
        /// </summary>
        private Measurement normalizeMeasurement(Measurement measurement)
        {
            // read measurement data
            Measurement normalizedMeasurement = new Measurement(measurement.Thickness);
            Dictionary<int, double> tauSourceData = normalizeData(TauLambda(measurement));
            Dictionary<int, double> rhoSourceData = normalizeData(RhoOutLambda(measurement));
            Dictionary<int, double> rho_SourceData = normalizeData(RhoInLambda(measurement));
            foreach (int key in tauSourceData.Keys)
            {
                normalizedMeasurement.MeasurementItems.Add(new MeasurementItem(key, tauSourceData[key], rhoSourceData[key], rho_SourceData[key]));
            }
            return normalizedMeasurement;
        }

        /// <summary>
        /// Resamples a spectrum onto multiples of 10 by linear interpolation between consecutive
        /// source keys, with a grid pointer k that starts at 200 and only moves forward. For
        /// example, 300 → 0.80, 305 → 0.82 and 315 → 0.86 give 300 → 0.80 and 310 → 0.84; 320 lies
        /// beyond the last key and is not produced. Keys are read in enumeration order and must
        /// ascend.
        /// </summary>
        private Dictionary<int, double> normalizeData(Dictionary<int, double> sourceData)
        {
            Dictionary<int, double> normalizedLambda = new Dictionary<int, double>();
            int currentLambda = 0;
            int nextLambda = 0;
            int k = 200;
            int increment = 10;

            List<int> keyData = new List<int>((IEnumerable<int>)sourceData.Keys);

            for (int i = 0; i < keyData.Count; i++)
            {
                currentLambda = keyData[i];
                // For the last key, next equals current, so only a grid point lying exactly on
                // that key is taken.
                nextLambda = keyData[i + 1 < keyData.Count ? i + 1 : i];

                while (k < currentLambda)
                {
                    k += increment;
                }
                // When no grid point lies between current and next, as with keys closer than 10
                // nm, nothing is written and k waits for the next pair.
                if (k <= nextLambda && k >= currentLambda)
                {
                    // The grid point coincides with the next source key. It takes that key's value
                    // and advances one step.
                    if (k >= nextLambda)
                    {
                        normalizedLambda[k] = sourceData[nextLambda];
                        k += increment;
                    }
                    else
                    {
                        do
                        {
                            int dWaveLenght_1_3 = nextLambda - currentLambda;
                            int dWaveLenght_1_a = k - currentLambda;
                            int dWaveLenght_a_3 = nextLambda - k;
                            // Weights by distance: with keys 305 and 315 and k at 310, both
                            // weights are 0.5.
                            double fA_1 = 1.0 - ((double)dWaveLenght_1_a / (double)dWaveLenght_1_3);
                            double fA_3 = 1.0 - ((double)dWaveLenght_a_3 / (double)dWaveLenght_1_3);

                            normalizedLambda[k] = sourceData[currentLambda] * fA_1 + sourceData[nextLambda] * fA_3;
                            k += increment;
                        } while (k > currentLambda && k < nextLambda);                        
                    }
                }
            }

            return normalizedLambda;
        }
        #endregion
    }
}
