/*
 * Writes the data files a report is generated from, each overwritten in UTF-8. The static data and
 * the two colour tables are copies of a template whose placeholder tokens are replaced with
 * formatted values. The glass configuration and the spectral table are built as XML text from
 * scratch. Values come from the INormResult passed in, from myController (the norm in CurrentIso,
 * the pane stack, sound reduction, climate and database data) and from the user settings. The
 * spectral method also removes rows from the list it is given, so the caller's list is changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Torbedex.GlassConfigurator.Controller;
using Torbedex.GlassConfigurator.QuavoTix;
using Translator = Torbedex.GlassConfigurator.WindowsController.Language;

namespace GUI
{
    /// <summary>
    /// The report's data files, filled from the calculation result and the pane stack.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Replace is ordinal and swaps every occurrence, so a token that is the start of a longer
        /// one has to be replaced after it: TEXT_GVALUEROUNDED before TEXT_GVALUE,
        /// TEXT_UGVALUEEXACT before TEXT_UGVALUE, TEXT_SOUNDREDUCTIONCTR before
        /// TEXT_SOUNDREDUCTIONC. Numbers go through String.Format with the current culture, so the
        /// decimal separator follows the machine's regional settings.
        /// </summary>
        private void CreateReportSourceStaticData(string templateFile, string reportSourceStaticDataFile, INormResult calcResult)
        {
            StringBuilder builder = new StringBuilder();
            // ReadAllLines followed by AppendLine rebuilds the text with Environment.NewLine
            // endings and a final line break, whatever endings the template used.
            string[] lines = File.ReadAllLines(templateFile, Encoding.UTF8);

            foreach (string currentLine in lines)
            {
                builder.AppendLine(currentLine);
            }

            string output = builder.ToString();

            // The whole-number tokens come first. Math.Round rounds halves to even, so a TauV of
            // 72.5 becomes 72 and 73.5 becomes 74.
            output = output.Replace("TEXT_TRANSMISSIONROUNDED", String.Format("{0:F0}", Math.Round(calcResult.TauV, 0)).ToString());
            output = output.Replace("TEXT_GVALUEROUNDED", String.Format("{0:F0}", Math.Round(calcResult.g, 0)).ToString());
            // CurrentIso picks the result type: 1 reads the EN 410 result, 2 the GOST result, and
            // any other value prints 0.0. The explicit cast throws if calcResult is not of the
            // type the current norm expects.
            output = output.Replace("TEXT_UGVALUEROUNDED", String.Format("{0:F1}", myController.CurrentIso == 1 ? ((INormEN410Result)calcResult).UgRounded : myController.CurrentIso == 2 ? ((INormGostResult)calcResult).UgRounded : 0).ToString());

            // The names are taken from the settings as they are; a null setting removes the token,
            // because Replace treats a null replacement as empty.
            output = output.Replace("TEXT_COMPANYNAME", GUI.Properties.Settings.Default.CompanyName);
            output = output.Replace("TEXT_USERNAME", GUI.Properties.Settings.Default.UserName);
            output = output.Replace("TEXT_PROJECTNAME", GUI.Properties.Settings.Default.ProjectName);
            // The overall thickness uses ToString without a format, so it shows as many decimals
            // as the value has.
            output = output.Replace("TEXT_FULLTHICKNESS", myController.ConfigurationThickness.ToString());
            // The trailing underscore keeps this token distinct from TEXT_TRANSMISSIONDIRECT,
            // which takes TauE below. TEXT_TRANSMISSIONROUNDED is already gone by this point.
            output = output.Replace("TEXT_TRANSMISSION_", String.Format("{0:F1}", Math.Round(calcResult.TauV, 1)).ToString());
            // The light values use the spelling REFLEXION and the direct solar values REFLECTION;
            // they are separate tokens, and neither is the start of the other.
            output = output.Replace("TEXT_REFLEXIONOUTSIDE", String.Format("{0:F1}", Math.Round(calcResult.RhoVout, 1)).ToString());
            output = output.Replace("TEXT_REFLEXIONINSIDE", String.Format("{0:F1}", Math.Round(calcResult.RhoVin, 1)).ToString());
            output = output.Replace("TEXT_TRANSMISSIONDIRECT", String.Format("{0:F1}", Math.Round(calcResult.TauE, 1)).ToString());
            output = output.Replace("TEXT_REFLECTIONOUTSIDEDIRECT", String.Format("{0:F1}", Math.Round(calcResult.RhoEout, 1)).ToString());
            output = output.Replace("TEXT_REFLECTIONINSIDEDIRECT", String.Format("{0:F1}", Math.Round(calcResult.RhoEin, 1)).ToString());
            output = output.Replace("TEXT_ABSORPTION", String.Format("{0:F1}", Math.Round(calcResult.AlphaE, 1)).ToString());
            // TEXT_GVALUE is the start of TEXT_GVALUEROUNDED, which is why that token was replaced
            // first. With the order swapped, a g of 61.26 would print as 61.3ROUNDED instead of
            // 61.
            output = output.Replace("TEXT_GVALUE", String.Format("{0:F1}", Math.Round(calcResult.g, 1)).ToString());

            // Only GOST reports receive R values and climate data.
            if (myController.CurrentIso == 2)
            {
                // Russian reports show both R values: the real one in TEXT_RREALVALUE and the
                // design one in TEXT_RVALUE.
                if (GUI.Properties.Settings.Default.ReportLanguage == "Russian")
                {
                    output = output.Replace("TEXT_RREALVALUE", string.Format("{0:F2}", ((INormGostResult)calcResult).Rrounded)).ToString();
                    output = output.Replace("TEXT_RVALUE", string.Format("{0:F2}", ((INormGostResult)calcResult).DesignRrounded)).ToString();
                }
                else
                {
                    // Other languages show a single R value: Rrounded when Ug and DesignUg agree
                    // within 0.001, otherwise DesignRrounded. For example, Ug 1.100 and DesignUg
                    // 1.1004 differ by 0.0004, so Rrounded is used; with DesignUg 1.300 the
                    // difference is 0.2 and DesignRrounded is used.
                    if (Math.Abs(((INormGostResult)calcResult).Ug - ((INormGostResult)calcResult).DesignUg) < 0.001)
                    {
                        output = output.Replace("TEXT_RREALVALUE", string.Format("{0:F2}", ((INormGostResult)calcResult).Rrounded)).ToString();
                    }
                    if (Math.Abs(((INormGostResult)calcResult).Ug - ((INormGostResult)calcResult).DesignUg) > 0.001)
                    {
                        output = output.Replace("TEXT_RREALVALUE", string.Format("{0:F2}", ((INormGostResult)calcResult).DesignRrounded)).ToString();
                    }
                }

                // Wind speed and temperature difference are looked up by the location name kept in
                // the settings, and that name is printed as well.
                output = output.Replace("TEXT_WINDSPEED", String.Format("{0:F2}", myController.GetWindspeed(GUI.Properties.Settings.Default.Location))).ToString();
                output = output.Replace("TEXT_TEMPERATUREDIFFERENCE", String.Format("{0:F2}", myController.GetTemperatureDifference(GUI.Properties.Settings.Default.Location))).ToString();
                output = output.Replace("TEXT_LOCATIONNAME", GUI.Properties.Settings.Default.Location).ToString();
            }

            // For EN 410 the exact token gets three decimals and the headline token one decimal.
            // Both come from the measured Ug when it matches DesignUg within 0.001, and from the
            // design values otherwise. Each pair replaces TEXT_UGVALUEEXACT before its prefix
            // TEXT_UGVALUE.
            if (myController.CurrentIso == 1)
            {
                if (Math.Abs(((INormEN410Result)calcResult).Ug - ((INormEN410Result)calcResult).DesignUg) < 0.001)
                {
                    output = output.Replace("TEXT_UGVALUEEXACT", String.Format("{0:F3}", ((INormEN410Result)calcResult).Ug));
                    // UgRounded is an already rounded value, which F1 only formats.
                    output = output.Replace("TEXT_UGVALUE", String.Format("{0:F1}", ((INormEN410Result)calcResult).UgRounded));
                }
                if (Math.Abs(((INormEN410Result)calcResult).Ug - ((INormEN410Result)calcResult).DesignUg) > 0.001)
                {
                    output = output.Replace("TEXT_UGVALUEEXACT", String.Format("{0:F3}", ((INormEN410Result)calcResult).DesignUg));
                    output = output.Replace("TEXT_UGVALUE", String.Format("{0:F1}", ((INormEN410Result)calcResult).DesignUgRounded));
                }
            }

            // GOST also fills TEXT_UGREALVALUE, which holds the measured value beside the design
            // value.
            if (myController.CurrentIso == 2)
            {
                if (GUI.Properties.Settings.Default.ReportLanguage == "Russian")
                {
                    // Russian reports always print the design Ug as the exact and headline value
                    // and the measured rounded Ug as the real value, with no comparison between
                    // the two.
                    output = output.Replace("TEXT_UGVALUEEXACT", String.Format("{0:F3}", ((INormGostResult)calcResult).DesignUg));
                    output = output.Replace("TEXT_UGREALVALUE", String.Format("{0:F1}", ((INormGostResult)calcResult).UgRounded));
                    output = output.Replace("TEXT_UGVALUE", String.Format("{0:F1}", ((INormGostResult)calcResult).DesignUgRounded));
                }
                else
                {
                    // Other languages follow the same 0.001 rule as EN 410. Here TEXT_UGVALUE
                    // takes the unrounded Ug or DesignUg and formats it to one decimal, while
                    // TEXT_UGREALVALUE takes the stored rounded value.
                    if (Math.Abs(((INormGostResult)calcResult).Ug - ((INormGostResult)calcResult).DesignUg) < 0.001)
                    {
                        output = output.Replace("TEXT_UGVALUEEXACT", String.Format("{0:F3}", ((INormGostResult)calcResult).Ug));
                        output = output.Replace("TEXT_UGREALVALUE", String.Format("{0:F1}", ((INormGostResult)calcResult).UgRounded));
                        output = output.Replace("TEXT_UGVALUE", String.Format("{0:F1}", ((INormGostResult)calcResult).Ug));
                    }
                    if (Math.Abs(((INormGostResult)calcResult).Ug - ((INormGostResult)calcResult).DesignUg) > 0.001)
                    {
                        output = output.Replace("TEXT_UGVALUEEXACT", String.Format("{0:F3}", ((INormGostResult)calcResult).DesignUg));
                        output = output.Replace("TEXT_UGREALVALUE", String.Format("{0:F1}", ((INormGostResult)calcResult).DesignUgRounded));
                        output = output.Replace("TEXT_UGVALUE", String.Format("{0:F1}", ((INormGostResult)calcResult).DesignUg));
                    }
                }
            }

         

            // Fills any TEXT_UGVALUE tokens the branches above left in place with the norm's
            // rounded Ug, or 0.0 for another norm. Where a branch already replaced them, nothing
            // is found.
            output = output.Replace("TEXT_UGVALUE", String.Format("{0:F1}", myController.CurrentIso == 1 ? ((INormEN410Result)calcResult).UgRounded : myController.CurrentIso == 2 ? ((INormGostResult)calcResult).UgRounded : 0).ToString());
            // The slope comes from the settings and is printed with ToString, so it has no fixed
            // number of decimals.
            output = output.Replace("TEXT_GRADIENT", GUI.Properties.Settings.Default.Slope.ToString());
            // The shading coefficient is the only value here given two decimals; the neighbouring
            // UV, colour rendering and secondary heat values get one.
            output = output.Replace("TEXT_SHADINGCOEFFICENT", String.Format("{0:F2}", Math.Round(calcResult.SC, 2)).ToString());
            output = output.Replace("TEXT_UVTRANSMISSION", String.Format("{0:F1}", Math.Round(calcResult.TauUV, 1)).ToString());
            output = output.Replace("TEXT_COLORRENDERINGINDEX", String.Format("{0:F1}", Math.Round(calcResult.Ra, 1)).ToString());
            output = output.Replace("TEXT_SECOUNDARYHEATTRANSFERFACTOR", String.Format("{0:F1}", Math.Round(calcResult.qi, 1)).ToString());
            // Each sound value calls GetRwFromConfiguration again and prints NPD when it reports
            // no values. The CTR token is replaced before the C token because TEXT_SOUNDREDUCTIONC
            // is its prefix.
            if (myController.GetRwFromConfiguration().HasValues)
            {
                output = output.Replace("TEXT_SOUNDREDUCTIONRW", String.Format("{0:F1}", Math.Round(myController.GetRwFromConfiguration().Rw, 1)).ToString());
            }
            else
            {
                output = output.Replace("TEXT_SOUNDREDUCTIONRW", "NPD");
            }
            if (myController.GetRwFromConfiguration().HasValues)
            {
                output = output.Replace("TEXT_SOUNDREDUCTIONCTR", String.Format("{0:F1}", Math.Round(myController.GetRwFromConfiguration().Ctr, 1)).ToString());
            }
            else
            {
                output = output.Replace("TEXT_SOUNDREDUCTIONCTR", "NPD");
            }

            // This runs after CTR. If it ran first, TEXT_SOUNDREDUCTIONCTR would become the C
            // value followed by TR.
            if (myController.GetRwFromConfiguration().HasValues)
            {
                output = output.Replace("TEXT_SOUNDREDUCTIONC", String.Format("{0:F1}", Math.Round(myController.GetRwFromConfiguration().C, 1)).ToString());
            }
            else
            {
                output = output.Replace("TEXT_SOUNDREDUCTIONC", "NPD");
            }

            // Version data ends the replacements. Any token not listed above stays in the output
            // as literal text.
            output = output.Replace("TEXT_DATABASEVERSION", myController.GetDatabaseVersion().ToString());
            output = output.Replace("TEXT_PROGRAMVERSION", applicationVersion);
            // WriteAllText creates the file or replaces an existing one; Encoding.UTF8 also writes
            // a byte order mark.
            File.WriteAllText(reportSourceStaticDataFile, output, Encoding.UTF8);
        }

        /// <summary>
        /// Describes the pane stack as one glasconfiguration element. For each glass it holds the
        /// thickness lines and the composition lines; for each gap it holds the gas percentages,
        /// the gas names and the gap width. The configuration list is walked twice, first to count
        /// glasses and then to write them, and attributes appear in stack order.
        /// </summary>
        private void CreateReportingGlasConfigurationXML(string targetXMLFile)
        {
            string output;
            output = "";
            // The document is plain text: an XML declaration, the root, and a single element that
            // receives every value as an attribute.
            output += "<?xml version=\"1.0\" encoding=\"utf-8\"?> ";
            output += "\n<root> ";
            output += "\n    <glasconfiguration ";
            output += "\n        glasquantity=";
            // Each GasMixture separates two glasses, so there is one more glass than there are
            // gaps. For example, Float, GasMixture, Float, GasMixture, Float has two gaps and
            // gives glasquantity 3.
            int glasQuantity = 0;
            foreach (IConfigurationElement config in myController.GetConfigurationList()) 
            {
                // The types are compared exactly, so a class derived from GasMixture or Float
                // would not be counted as one here.
                if (config.GetType() == typeof(GasMixture))
                glasQuantity = glasQuantity + 1;
            }
            // The extra one counts the glass after the last gap, or the only glass when there is
            // no gap.
            glasQuantity = glasQuantity + 1;
            // Every attribute value below ends with a space and a newline, so each entry lands on
            // its own line in the report.
            output = output + "\"" + glasQuantity + "\" \n";
            int i = 1;
            string glasThickness = "";
            string glasComposition = "";
            string spacerComposition = "";
            // Non-gas elements are collected until the next GasMixture, so several consecutive
            // elements end up in the same glasN attributes.
            foreach (IConfigurationElement config in myController.GetConfigurationList())
            {
                if (config.GetType() != typeof(GasMixture))
                {
                    if (config.GetType() == typeof(Float))
                    {
                        // A layer on the left or right face of a Float gets its own composition
                        // line. The thickness column gets an empty line in its place, so line k of
                        // glasN_thickness stays beside line k of glasN.
                        if (((Float)config).LeftLayer != null)
                        {
                            glasThickness = glasThickness + " \n";
                            glasComposition = glasComposition + ((Float)config).LeftLayer.ToString() + " \n";
                        }
                    }
                    // Every non-gas element adds its thickness in mm and its ToString text.
                    // Elements other than Float add only this pair.
                    glasThickness = glasThickness + config.Thickness + " mm \n";
                    glasComposition = glasComposition + config.ToString() + " \n";
                    if (config.GetType() == typeof(Float))
                    {
                        if (((Float)config).RightLayer != null)
                        {
                            glasThickness = glasThickness + " \n";
                            glasComposition = glasComposition + ((Float)config).RightLayer.ToString() + " \n";
                        }
                    }
                }
                // A gap closes the glass collected so far. Its lines are written as glasN
                // attributes, then the gap as spacerN attributes with the same N, and the
                // collectors are reset.
                if (config.GetType() == typeof(GasMixture))
                {
                    output = output + "glas" + i + "_thickness=\"" + glasThickness + "\" \n";
                    output = output + "glas" + i + "=\"" + glasComposition + "\" \n";
                    // spacerN_composition receives the percentages, while spacerComposition builds
                    // the separate spacerN attribute with the gas names in parallel.
                    output = output + "spacer" + i + "_composition=\"";
                    spacerComposition = "spacer" + i + "=\"";
                    // Only gases with a positive share are listed, in the fixed order air, argon,
                    // krypton, xenon, SF6, so line k of the percentages matches line k of the
                    // names. For example, 10 % air and 90 % argon give 10% then 90%, and Air then
                    // Argon.
                    if (((GasMixture)config).Air.Percentage > 0)
                    {
                        output = output + ((GasMixture)config).Air.Percentage + "% \n";
                        // Gas names are translated into the report language, not into the language
                        // of the user interface.
                        spacerComposition = spacerComposition + Translator.Translate("Air", GUI.Properties.Settings.Default.ReportLanguage) + " \n";
                    }
                    if (((GasMixture)config).Argon.Percentage > 0)
                    {
                        output = output + ((GasMixture)config).Argon.Percentage + "% \n";
                        spacerComposition = spacerComposition + Translator.Translate("Argon", GUI.Properties.Settings.Default.ReportLanguage) + " \n";
                    }
                    if (((GasMixture)config).Crypton.Percentage > 0)
                    {
                        output = output + ((GasMixture)config).Crypton.Percentage + "% \n";
                        spacerComposition = spacerComposition + Translator.Translate("Crypton", GUI.Properties.Settings.Default.ReportLanguage) + " \n";
                    }
                    if (((GasMixture)config).Xenon.Percentage > 0)
                    {
                        output = output + ((GasMixture)config).Xenon.Percentage + "% \n";
                        spacerComposition = spacerComposition + Translator.Translate("Xenon", GUI.Properties.Settings.Default.ReportLanguage) + " \n";
                    }
                    if (((GasMixture)config).SF6.Percentage > 0)
                    {
                        output = output + ((GasMixture)config).SF6.Percentage + "% \n";
                        spacerComposition = spacerComposition + Translator.Translate("SF6", GUI.Properties.Settings.Default.ReportLanguage) + " \n";
                    }
                    // Closes spacerN_composition, then appends the spacerN attribute that was
                    // built alongside it and closes that one too.
                    output = output + "\" \n" + spacerComposition + "\" \n";
                    // The gap width is written without a unit or a format; the spaces around the
                    // equals sign are part of the output.
                    output = output + "spacer" + i + "_thickness = \"" + ((GasMixture)config).Thickness + "\" \n";
                    // i advances once per gap, so the glasN and spacerN numbers stay in step.
                    i = i + 1;
                    glasThickness = "";
                    glasComposition = "";
                }
             }
                    // The glass after the last gap is only written here, once the loop is done; if
                    // the list ended on a GasMixture, these attributes would be empty.
                    output = output + "glas" + i + "_thickness=\"" + glasThickness + "\" \n";
                    output = output + "glas" + i + "=\"" + glasComposition + "\" \n";
                    // The self-closing tag and the root end tag finish the document, which then
                    // overwrites the target in UTF-8.
                    output = output + "/> \n </root>";
                    File.WriteAllText(targetXMLFile, output, Encoding.UTF8);
        }

        /// <summary>
        /// Thins the spectral rows to those shown in the report and writes them as a table with two
        /// wavelength columns per row.
        /// </summary>
        private void CreateReportingReportSpectralValuesXML(string targetXMLFile, List<ChartData> ChartDataOrg)
        {
            // ChartData refers to the same list as ChartDataOrg, so every removal below also
            // shortens the caller's list.
            List<ChartData> ChartData = ChartDataOrg;

            // Rows that stay: every wavelength from 300 up to 799, multiples of 50 from 800 up to
            // 2099, multiples of 100 from 2100 up to 2499, and 2500 itself.
            for (int i = 0; i < ChartData.Count; i++)
            {
                // After a removal, the next element moves into index i, so i is decremented to
                // test that index again. continue skips the later tests for the removed row.
                if (ChartData[i].Lambda < 300)
                {
                    ChartData.Remove(ChartData[i]);
                    i--;
                    continue;
                }

                // Between 800 and 2099, only every 50th wavelength stays: 810 is removed and 850
                // is kept.
                if (800 <= ChartData[i].Lambda && ChartData[i].Lambda < 2100 && ChartData[i].Lambda % 50 != 0)
                {
                    ChartData.Remove(ChartData[i]);
                    i--;
                }
                // From 2100 to 2499, only multiples of 100 stay: 2150 is removed and 2200 is kept.
                if (2100 <= ChartData[i].Lambda && ChartData[i].Lambda < 2500 && ChartData[i].Lambda % 100 != 0)
                {
                    ChartData.Remove(ChartData[i]);
                    i--;
                }
                // Anything above 2500 is removed; 2500 itself passes every test and stays.
                if (ChartData[i].Lambda > 2500)
                {
                    ChartData.Remove(ChartData[i]);
                    i--;
                }

            }

            string output;
            output = "";
            // The declaration, the root and the table element open the string; rows are appended
            // as self-closing row elements.
            output += "<?xml version=\"1.0\" encoding=\"utf-8\"?> <root> \t<sprectaltable>";

            // The first Count/2 rows each hold two entries, index j beside index j + Count/2 + 1,
            // and the middle element Count/2 closes the table alone. With 7 rows, Count/2 is 3 and
            // the second column starts at 4, giving the pairs 0-4, 1-5 and 2-6, then row 3 by
            // itself.
            int secondSpectralHalfIndex = ChartData.Count/2+1;

            //einzeilig
            for (int j = 0; j < ChartData.Count/2; j++)
            {
                    // Tau and both reflections are rounded to three decimals and printed with
                    // three, in the current culture; lambda is printed as it is.
                    output = output + "<row" +
                        " lambda=\"" + ChartData[j].Lambda + "\"" +
                        " tau=\"" + String.Format("{0:F3}", Math.Round(ChartData[j].TauRho.Tau, 3)) + "\"" +
                        " rho_star=\"" + String.Format("{0:F3}", Math.Round(ChartData[j].TauRho.RhoOut, 3)) + "\"" +
                        " rho_doublestar=\"" + String.Format("{0:F3}", Math.Round(ChartData[j].TauRho.RhoIn, 3)) + "\"" +
                        " lambda2=\"" + ChartData[(j + secondSpectralHalfIndex)].Lambda + "\"" +
                        " tau2=\"" + String.Format("{0:F3}", Math.Round(ChartData[(j + secondSpectralHalfIndex)].TauRho.Tau, 3)) + "\"" +
                        " rho_star2=\"" + String.Format("{0:F3}", Math.Round(ChartData[(j + secondSpectralHalfIndex)].TauRho.RhoOut, 3)) + "\"" +
                        " rho_doublestar2=\"" + String.Format("{0:F3}", Math.Round(ChartData[(j + secondSpectralHalfIndex)].TauRho.RhoIn, 3)) + "\"" +
                        "/> \n";
            }
            
                // The closing row gives its second-column attributes as empty strings, so every
                // row carries the same attribute set.
                output = output + "<row" +
                        " lambda=\"" + ChartData[ChartData.Count/2].Lambda + "\"" +
                        " tau=\"" + String.Format("{0:F3}", Math.Round(ChartData[ChartData.Count/2].TauRho.Tau, 3)) + "\"" +
                        " rho_star=\"" + String.Format("{0:F3}", Math.Round(ChartData[ChartData.Count/2].TauRho.RhoOut, 3)) + "\"" +
                        " rho_doublestar=\"" + String.Format("{0:F3}", Math.Round(ChartData[ChartData.Count/2].TauRho.RhoIn, 3)) + "\"" +
                        " lambda2=\"" + "\"" +
                        " tau2=\"" + "\"" +
                        " rho_star2=\"" + "\"" +
                        " rho_doublestar2=\"" + "\"" +
                        "/> \n";
            

            output = output + "</sprectaltable> </root>";
            // Replaces any existing file at targetXMLFile, in UTF-8.
            File.WriteAllText(targetXMLFile, output, Encoding.UTF8);
        }

        /// <summary>
        /// Copies the template and replaces each VAR_ token with a value from ColorValues.Inside.
        /// That covers two observers (2° and 10°), transmission T and reflection Rl, light sources
        /// A, C and D65, and for each of these X, Y, Z, L*, a*, b* and x, y, z, which makes 108
        /// tokens. No token here is the start of another, because X and x_ differ in case and
        /// Replace is ordinal, so the order of the lines does not matter.
        /// </summary>
        private void CreateReportingReportColorValuesInside(string templateFile, string targetXMLFile, INormResult calcResult)
        {
            StringBuilder builder = new StringBuilder();
            string[] lines = File.ReadAllLines(templateFile, Encoding.UTF8);

            foreach (string currentLine in lines)
            {
                builder.AppendLine(currentLine);
            }

            string output = builder.ToString();

            // Values are formatted with two decimals and no Math.Round beforehand; this block
            // covers the 2° observer in transmission for A, then C, then D65.
            output = output.Replace("VAR_observer2_T_A_X", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.A.X).ToString());
            output = output.Replace("VAR_observer2_T_A_Y", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.A.Y).ToString());
            output = output.Replace("VAR_observer2_T_A_Z", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.A.Z).ToString());
            output = output.Replace("VAR_observer2_T_A_L_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.A.Lasterisk).ToString());
            output = output.Replace("VAR_observer2_T_A_a_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.A.aAsterisk).ToString());
            output = output.Replace("VAR_observer2_T_A_b_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.A.bAsterisk).ToString());
            output = output.Replace("VAR_observer2_T_A_x_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.A.x).ToString());
            output = output.Replace("VAR_observer2_T_A_y_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.A.y).ToString());
            output = output.Replace("VAR_observer2_T_A_z_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.A.z).ToString());
            output = output.Replace("VAR_observer2_T_C_X", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.C.X).ToString());
            output = output.Replace("VAR_observer2_T_C_Y", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.C.Y).ToString());
            output = output.Replace("VAR_observer2_T_C_Z", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.C.Z).ToString());
            output = output.Replace("VAR_observer2_T_C_L_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.C.Lasterisk).ToString());
            output = output.Replace("VAR_observer2_T_C_a_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.C.aAsterisk).ToString());
            output = output.Replace("VAR_observer2_T_C_b_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.C.bAsterisk).ToString());
            output = output.Replace("VAR_observer2_T_C_x_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.C.x).ToString());
            output = output.Replace("VAR_observer2_T_C_y_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.C.y).ToString());
            output = output.Replace("VAR_observer2_T_C_z_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.C.z).ToString());
            output = output.Replace("VAR_observer2_T_D65_X", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.D65.X).ToString());
            output = output.Replace("VAR_observer2_T_D65_Y", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.D65.Y).ToString());
            output = output.Replace("VAR_observer2_T_D65_Z", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.D65.Z).ToString());
            output = output.Replace("VAR_observer2_T_D65_L_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.D65.Lasterisk).ToString());
            output = output.Replace("VAR_observer2_T_D65_a_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.D65.aAsterisk).ToString());
            output = output.Replace("VAR_observer2_T_D65_b_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.D65.bAsterisk).ToString());
            output = output.Replace("VAR_observer2_T_D65_x_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.D65.x).ToString());
            output = output.Replace("VAR_observer2_T_D65_y_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.D65.y).ToString());
            output = output.Replace("VAR_observer2_T_D65_z_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.T.D65.z).ToString());
            // The reflection tokens are spelled RI but take the Rl values.
            output = output.Replace("VAR_observer2_RI_A_X", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.A.X).ToString());
            output = output.Replace("VAR_observer2_RI_A_Y", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.A.Y).ToString());
            output = output.Replace("VAR_observer2_RI_A_Z", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.A.Z).ToString());
            output = output.Replace("VAR_observer2_RI_A_L_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.A.Lasterisk).ToString());
            output = output.Replace("VAR_observer2_RI_A_a_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.A.aAsterisk).ToString());
            output = output.Replace("VAR_observer2_RI_A_b_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.A.bAsterisk).ToString());
            output = output.Replace("VAR_observer2_RI_A_x_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.A.x).ToString());
            output = output.Replace("VAR_observer2_RI_A_y_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.A.y).ToString());
            output = output.Replace("VAR_observer2_RI_A_z_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.A.z).ToString());
            output = output.Replace("VAR_observer2_RI_C_X", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.C.X).ToString());
            output = output.Replace("VAR_observer2_RI_C_Y", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.C.Y).ToString());
            output = output.Replace("VAR_observer2_RI_C_Z", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.C.Z).ToString());
            output = output.Replace("VAR_observer2_RI_C_L_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.C.Lasterisk).ToString());
            output = output.Replace("VAR_observer2_RI_C_a_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.C.aAsterisk).ToString());
            output = output.Replace("VAR_observer2_RI_C_b_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.C.bAsterisk).ToString());
            output = output.Replace("VAR_observer2_RI_C_x_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.C.x).ToString());
            output = output.Replace("VAR_observer2_RI_C_y_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.C.y).ToString());
            output = output.Replace("VAR_observer2_RI_C_z_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.C.z).ToString());
            output = output.Replace("VAR_observer2_RI_D65_X", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.D65.X).ToString());
            output = output.Replace("VAR_observer2_RI_D65_Y", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.D65.Y).ToString());
            output = output.Replace("VAR_observer2_RI_D65_Z", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.D65.Z).ToString());
            output = output.Replace("VAR_observer2_RI_D65_L_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.D65.Lasterisk).ToString());
            output = output.Replace("VAR_observer2_RI_D65_a_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.D65.aAsterisk).ToString());
            output = output.Replace("VAR_observer2_RI_D65_b_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.D65.bAsterisk).ToString());
            output = output.Replace("VAR_observer2_RI_D65_x_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.D65.x).ToString());
            output = output.Replace("VAR_observer2_RI_D65_y_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.D65.y).ToString());
            output = output.Replace("VAR_observer2_RI_D65_z_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer2degree.Rl.D65.z).ToString());

            // The 10° block repeats the same 54 tokens with the observer10degree values.
            output = output.Replace("VAR_observer10_T_A_X", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.A.X).ToString());
            output = output.Replace("VAR_observer10_T_A_Y", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.A.Y).ToString());
            output = output.Replace("VAR_observer10_T_A_Z", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.A.Z).ToString());
            output = output.Replace("VAR_observer10_T_A_L_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.A.Lasterisk).ToString());
            output = output.Replace("VAR_observer10_T_A_a_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.A.aAsterisk).ToString());
            output = output.Replace("VAR_observer10_T_A_b_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.A.bAsterisk).ToString());
            output = output.Replace("VAR_observer10_T_A_x_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.A.x).ToString());
            output = output.Replace("VAR_observer10_T_A_y_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.A.y).ToString());
            output = output.Replace("VAR_observer10_T_A_z_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.A.z).ToString());
            output = output.Replace("VAR_observer10_T_C_X", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.C.X).ToString());
            output = output.Replace("VAR_observer10_T_C_Y", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.C.Y).ToString());
            output = output.Replace("VAR_observer10_T_C_Z", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.C.Z).ToString());
            output = output.Replace("VAR_observer10_T_C_L_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.C.Lasterisk).ToString());
            output = output.Replace("VAR_observer10_T_C_a_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.C.aAsterisk).ToString());
            output = output.Replace("VAR_observer10_T_C_b_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.C.bAsterisk).ToString());
            output = output.Replace("VAR_observer10_T_C_x_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.C.x).ToString());
            output = output.Replace("VAR_observer10_T_C_y_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.C.y).ToString());
            output = output.Replace("VAR_observer10_T_C_z_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.C.z).ToString());
            output = output.Replace("VAR_observer10_T_D65_X", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.D65.X).ToString());
            output = output.Replace("VAR_observer10_T_D65_Y", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.D65.Y).ToString());
            output = output.Replace("VAR_observer10_T_D65_Z", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.D65.Z).ToString());
            output = output.Replace("VAR_observer10_T_D65_L_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.D65.Lasterisk).ToString());
            output = output.Replace("VAR_observer10_T_D65_a_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.D65.aAsterisk).ToString());
            output = output.Replace("VAR_observer10_T_D65_b_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.D65.bAsterisk).ToString());
            output = output.Replace("VAR_observer10_T_D65_x_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.D65.x).ToString());
            output = output.Replace("VAR_observer10_T_D65_y_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.D65.y).ToString());
            output = output.Replace("VAR_observer10_T_D65_z_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.T.D65.z).ToString());
            // These are the 10° reflection values for A, C and D65.
            output = output.Replace("VAR_observer10_RI_A_X", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.A.X).ToString());
            output = output.Replace("VAR_observer10_RI_A_Y", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.A.Y).ToString());
            output = output.Replace("VAR_observer10_RI_A_Z", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.A.Z).ToString());
            output = output.Replace("VAR_observer10_RI_A_L_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.A.Lasterisk).ToString());
            output = output.Replace("VAR_observer10_RI_A_a_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.A.aAsterisk).ToString());
            output = output.Replace("VAR_observer10_RI_A_b_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.A.bAsterisk).ToString());
            output = output.Replace("VAR_observer10_RI_A_x_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.A.x).ToString());
            output = output.Replace("VAR_observer10_RI_A_y_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.A.y).ToString());
            output = output.Replace("VAR_observer10_RI_A_z_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.A.z).ToString());
            output = output.Replace("VAR_observer10_RI_C_X", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.C.X).ToString());
            output = output.Replace("VAR_observer10_RI_C_Y", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.C.Y).ToString());
            output = output.Replace("VAR_observer10_RI_C_Z", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.C.Z).ToString());
            output = output.Replace("VAR_observer10_RI_C_L_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.C.Lasterisk).ToString());
            output = output.Replace("VAR_observer10_RI_C_a_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.C.aAsterisk).ToString());
            output = output.Replace("VAR_observer10_RI_C_b_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.C.bAsterisk).ToString());
            output = output.Replace("VAR_observer10_RI_C_x_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.C.x).ToString());
            output = output.Replace("VAR_observer10_RI_C_y_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.C.y).ToString());
            output = output.Replace("VAR_observer10_RI_C_z_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.C.z).ToString());
            output = output.Replace("VAR_observer10_RI_D65_X", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.D65.X).ToString());
            output = output.Replace("VAR_observer10_RI_D65_Y", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.D65.Y).ToString());
            output = output.Replace("VAR_observer10_RI_D65_Z", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.D65.Z).ToString());
            output = output.Replace("VAR_observer10_RI_D65_L_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.D65.Lasterisk).ToString());
            output = output.Replace("VAR_observer10_RI_D65_a_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.D65.aAsterisk).ToString());
            output = output.Replace("VAR_observer10_RI_D65_b_star", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.D65.bAsterisk).ToString());
            output = output.Replace("VAR_observer10_RI_D65_x_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.D65.x).ToString());
            output = output.Replace("VAR_observer10_RI_D65_y_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.D65.y).ToString());
            output = output.Replace("VAR_observer10_RI_D65_z_", String.Format("{0:F2}", calcResult.ColorValues.Inside.observer10degree.Rl.D65.z).ToString());

            // Written over any existing file, in UTF-8.
            File.WriteAllText(targetXMLFile, output, Encoding.UTF8);
        }

        /// <summary>
        /// Uses the same token set and order as the inside method but fills the tokens from
        /// ColorValues.Outside. Which side a table shows therefore depends only on the templateFile
        /// and targetXMLFile the caller passes.
        /// </summary>
        private void CreateReportingReportColorValuesOutside(string templateFile, string targetXMLFile, INormResult calcResult)
        {
            StringBuilder builder = new StringBuilder();
            string[] lines = File.ReadAllLines(templateFile, Encoding.UTF8);

            foreach (string currentLine in lines)
            {
                builder.AppendLine(currentLine);
            }

            string output = builder.ToString();

            // This block covers the 2° observer in transmission for the outside values: A, then C,
            // then D65, each with two decimals.
            output = output.Replace("VAR_observer2_T_A_X", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.A.X).ToString());
            output = output.Replace("VAR_observer2_T_A_Y", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.A.Y).ToString());
            output = output.Replace("VAR_observer2_T_A_Z", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.A.Z).ToString());
            output = output.Replace("VAR_observer2_T_A_L_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.A.Lasterisk).ToString());
            output = output.Replace("VAR_observer2_T_A_a_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.A.aAsterisk).ToString());
            output = output.Replace("VAR_observer2_T_A_b_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.A.bAsterisk).ToString());
            output = output.Replace("VAR_observer2_T_A_x_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.A.x).ToString());
            output = output.Replace("VAR_observer2_T_A_y_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.A.y).ToString());
            output = output.Replace("VAR_observer2_T_A_z_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.A.z).ToString());
            output = output.Replace("VAR_observer2_T_C_X", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.C.X).ToString());
            output = output.Replace("VAR_observer2_T_C_Y", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.C.Y).ToString());
            output = output.Replace("VAR_observer2_T_C_Z", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.C.Z).ToString());
            output = output.Replace("VAR_observer2_T_C_L_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.C.Lasterisk).ToString());
            output = output.Replace("VAR_observer2_T_C_a_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.C.aAsterisk).ToString());
            output = output.Replace("VAR_observer2_T_C_b_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.C.bAsterisk).ToString());
            output = output.Replace("VAR_observer2_T_C_x_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.C.x).ToString());
            output = output.Replace("VAR_observer2_T_C_y_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.C.y).ToString());
            output = output.Replace("VAR_observer2_T_C_z_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.C.z).ToString());
            output = output.Replace("VAR_observer2_T_D65_X", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.D65.X).ToString());
            output = output.Replace("VAR_observer2_T_D65_Y", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.D65.Y).ToString());
            output = output.Replace("VAR_observer2_T_D65_Z", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.D65.Z).ToString());
            output = output.Replace("VAR_observer2_T_D65_L_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.D65.Lasterisk).ToString());
            output = output.Replace("VAR_observer2_T_D65_a_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.D65.aAsterisk).ToString());
            output = output.Replace("VAR_observer2_T_D65_b_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.D65.bAsterisk).ToString());
            output = output.Replace("VAR_observer2_T_D65_x_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.D65.x).ToString());
            output = output.Replace("VAR_observer2_T_D65_y_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.D65.y).ToString());
            output = output.Replace("VAR_observer2_T_D65_z_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.T.D65.z).ToString());
            // The RI tokens take the outside Rl values for the 2° observer.
            output = output.Replace("VAR_observer2_RI_A_X", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.A.X).ToString());
            output = output.Replace("VAR_observer2_RI_A_Y", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.A.Y).ToString());
            output = output.Replace("VAR_observer2_RI_A_Z", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.A.Z).ToString());
            output = output.Replace("VAR_observer2_RI_A_L_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.A.Lasterisk).ToString());
            output = output.Replace("VAR_observer2_RI_A_a_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.A.aAsterisk).ToString());
            output = output.Replace("VAR_observer2_RI_A_b_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.A.bAsterisk).ToString());
            output = output.Replace("VAR_observer2_RI_A_x_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.A.x).ToString());
            output = output.Replace("VAR_observer2_RI_A_y_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.A.y).ToString());
            output = output.Replace("VAR_observer2_RI_A_z_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.A.z).ToString());
            output = output.Replace("VAR_observer2_RI_C_X", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.C.X).ToString());
            output = output.Replace("VAR_observer2_RI_C_Y", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.C.Y).ToString());
            output = output.Replace("VAR_observer2_RI_C_Z", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.C.Z).ToString());
            output = output.Replace("VAR_observer2_RI_C_L_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.C.Lasterisk).ToString());
            output = output.Replace("VAR_observer2_RI_C_a_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.C.aAsterisk).ToString());
            output = output.Replace("VAR_observer2_RI_C_b_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.C.bAsterisk).ToString());
            output = output.Replace("VAR_observer2_RI_C_x_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.C.x).ToString());
            output = output.Replace("VAR_observer2_RI_C_y_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.C.y).ToString());
            output = output.Replace("VAR_observer2_RI_C_z_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.C.z).ToString());
            output = output.Replace("VAR_observer2_RI_D65_X", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.D65.X).ToString());
            output = output.Replace("VAR_observer2_RI_D65_Y", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.D65.Y).ToString());
            output = output.Replace("VAR_observer2_RI_D65_Z", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.D65.Z).ToString());
            output = output.Replace("VAR_observer2_RI_D65_L_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.D65.Lasterisk).ToString());
            output = output.Replace("VAR_observer2_RI_D65_a_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.D65.aAsterisk).ToString());
            output = output.Replace("VAR_observer2_RI_D65_b_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.D65.bAsterisk).ToString());
            output = output.Replace("VAR_observer2_RI_D65_x_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.D65.x).ToString());
            output = output.Replace("VAR_observer2_RI_D65_y_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.D65.y).ToString());
            output = output.Replace("VAR_observer2_RI_D65_z_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer2degree.Rl.D65.z).ToString());

            // The 10° observer transmission block reads observer10degree from the outside half.
            output = output.Replace("VAR_observer10_T_A_X", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.A.X).ToString());
            output = output.Replace("VAR_observer10_T_A_Y", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.A.Y).ToString());
            output = output.Replace("VAR_observer10_T_A_Z", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.A.Z).ToString());
            output = output.Replace("VAR_observer10_T_A_L_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.A.Lasterisk).ToString());
            output = output.Replace("VAR_observer10_T_A_a_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.A.aAsterisk).ToString());
            output = output.Replace("VAR_observer10_T_A_b_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.A.bAsterisk).ToString());
            output = output.Replace("VAR_observer10_T_A_x_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.A.x).ToString());
            output = output.Replace("VAR_observer10_T_A_y_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.A.y).ToString());
            output = output.Replace("VAR_observer10_T_A_z_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.A.z).ToString());
            output = output.Replace("VAR_observer10_T_C_X", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.C.X).ToString());
            output = output.Replace("VAR_observer10_T_C_Y", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.C.Y).ToString());
            output = output.Replace("VAR_observer10_T_C_Z", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.C.Z).ToString());
            output = output.Replace("VAR_observer10_T_C_L_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.C.Lasterisk).ToString());
            output = output.Replace("VAR_observer10_T_C_a_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.C.aAsterisk).ToString());
            output = output.Replace("VAR_observer10_T_C_b_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.C.bAsterisk).ToString());
            output = output.Replace("VAR_observer10_T_C_x_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.C.x).ToString());
            output = output.Replace("VAR_observer10_T_C_y_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.C.y).ToString());
            output = output.Replace("VAR_observer10_T_C_z_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.C.z).ToString());
            output = output.Replace("VAR_observer10_T_D65_X", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.D65.X).ToString());
            output = output.Replace("VAR_observer10_T_D65_Y", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.D65.Y).ToString());
            output = output.Replace("VAR_observer10_T_D65_Z", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.D65.Z).ToString());
            output = output.Replace("VAR_observer10_T_D65_L_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.D65.Lasterisk).ToString());
            output = output.Replace("VAR_observer10_T_D65_a_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.D65.aAsterisk).ToString());
            output = output.Replace("VAR_observer10_T_D65_b_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.D65.bAsterisk).ToString());
            output = output.Replace("VAR_observer10_T_D65_x_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.D65.x).ToString());
            output = output.Replace("VAR_observer10_T_D65_y_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.D65.y).ToString());
            output = output.Replace("VAR_observer10_T_D65_z_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.T.D65.z).ToString());
            // These are the last 27 tokens: 10° reflection from the outside.
            output = output.Replace("VAR_observer10_RI_A_X", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.A.X).ToString());
            output = output.Replace("VAR_observer10_RI_A_Y", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.A.Y).ToString());
            output = output.Replace("VAR_observer10_RI_A_Z", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.A.Z).ToString());
            output = output.Replace("VAR_observer10_RI_A_L_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.A.Lasterisk).ToString());
            output = output.Replace("VAR_observer10_RI_A_a_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.A.aAsterisk).ToString());
            output = output.Replace("VAR_observer10_RI_A_b_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.A.bAsterisk).ToString());
            output = output.Replace("VAR_observer10_RI_A_x_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.A.x).ToString());
            output = output.Replace("VAR_observer10_RI_A_y_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.A.y).ToString());
            output = output.Replace("VAR_observer10_RI_A_z_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.A.z).ToString());
            output = output.Replace("VAR_observer10_RI_C_X", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.C.X).ToString());
            output = output.Replace("VAR_observer10_RI_C_Y", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.C.Y).ToString());
            output = output.Replace("VAR_observer10_RI_C_Z", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.C.Z).ToString());
            output = output.Replace("VAR_observer10_RI_C_L_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.C.Lasterisk).ToString());
            output = output.Replace("VAR_observer10_RI_C_a_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.C.aAsterisk).ToString());
            output = output.Replace("VAR_observer10_RI_C_b_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.C.bAsterisk).ToString());
            output = output.Replace("VAR_observer10_RI_C_x_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.C.x).ToString());
            output = output.Replace("VAR_observer10_RI_C_y_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.C.y).ToString());
            output = output.Replace("VAR_observer10_RI_C_z_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.C.z).ToString());
            output = output.Replace("VAR_observer10_RI_D65_X", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.D65.X).ToString());
            output = output.Replace("VAR_observer10_RI_D65_Y", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.D65.Y).ToString());
            output = output.Replace("VAR_observer10_RI_D65_Z", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.D65.Z).ToString());
            output = output.Replace("VAR_observer10_RI_D65_L_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.D65.Lasterisk).ToString());
            output = output.Replace("VAR_observer10_RI_D65_a_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.D65.aAsterisk).ToString());
            output = output.Replace("VAR_observer10_RI_D65_b_star", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.D65.bAsterisk).ToString());
            output = output.Replace("VAR_observer10_RI_D65_x_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.D65.x).ToString());
            output = output.Replace("VAR_observer10_RI_D65_y_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.D65.y).ToString());
            output = output.Replace("VAR_observer10_RI_D65_z_", String.Format("{0:F2}", calcResult.ColorValues.Outside.observer10degree.Rl.D65.z).ToString());

            // Replaces any existing target in UTF-8, like the other writers in this class.
            File.WriteAllText(targetXMLFile, output, Encoding.UTF8);
        }
    }
}
