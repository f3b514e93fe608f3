/*
 * Edits one gas mixture through five percentage sliders, four text boxes and a thickness list,
 * writing each change straight into the shared GasMixture. The sliders are primed from the mixture
 * before their change handlers are attached. Each handler then keeps the total at 100 by letting
 * air take the remainder, and it pushes all five values to UpdateGasRatio. Typing in a text box
 * only moves the matching slider, so that slider's handler does the balancing. Choosing a
 * thickness updates the mixture and raises GasChangedEvent for the control's owner.
 */
using System;
using System.Windows.Controls;
using Torbedex.GlassConfigurator.QuavoTix;
using Torbedex.GlassConfigurator.Controller;

namespace GUI.UserControls
{
    /// <summary>
    /// Interaction logic for GasDetails.xaml
    /// </summary>
    public partial class GasDetails : UserControl, IDetailControl
    {
        GasMixture gasMixture;
        IControllerGUI myController;
        /// <summary>
        /// Raised only from the thickness list; slider and text changes alter the mixture without
        /// raising it.
        /// </summary>
        public event EventHandler<MyGasEventArgs> GasChangedEvent;

        public GasDetails(GasMixture GasMixture, IControllerGUI GuiController, int Position)
        {
            gasMixture = GasMixture;
            myController = GuiController;

            InitializeComponent();
            
            // InitiateSliders fills the thickness list through myController, so the controller
            // must be assigned before this call.
            InitiateSliders();

            tbArgon.TextChanged += new TextChangedEventHandler(tbArgon_TextChanged);
            tbCrypton.TextChanged += new TextChangedEventHandler(tbCrypton_TextChanged);
            tbSF6.TextChanged += new TextChangedEventHandler(tbSF6_TextChanged);
            tbXenon.TextChanged += new TextChangedEventHandler(tbXenon_TextChanged);

            tbArgon.GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(Textbox_GotKeyboardFocus);
            tbCrypton.GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(Textbox_GotKeyboardFocus);
            tbSF6.GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(Textbox_GotKeyboardFocus);
            tbXenon.GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(Textbox_GotKeyboardFocus);

            UpdateLanguage();
        }

        /// <summary>
        /// Selects the whole text on focus, so a typed number replaces the old one instead of being
        /// appended to it.
        /// </summary>
        void Textbox_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            ((TextBox)sender).SelectionStart = 0;
            ((TextBox)sender).SelectionLength = ((TextBox)sender).Text.Length;
        }

        private void InitiateSliders()
        {
            // These values are set before the handlers below are attached, so loading does not run
            // the rebalancing logic or UpdateGasRatio.
            slAir.Value = gasMixture.Air.Percentage;
            slArgon.Value = gasMixture.Argon.Percentage;
            slCrypton.Value = gasMixture.Crypton.Percentage;
            slXenon.Value = gasMixture.Xenon.Percentage;
            slSF6.Value = gasMixture.SF6.Percentage;

            slAir.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(slAir_ValueChanged);
            slArgon.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(slArgon_ValueChanged);
            slCrypton.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(slCrypton_ValueChanged);
            slXenon.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(slXenon_ValueChanged);
            slSF6.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(slSF6_ValueChanged);

            // Attached before the list is filled, so the selection made in FillGasThicknessList
            // runs the handler. No one can have subscribed to GasChangedEvent yet at that point,
            // so nothing is raised.
            cbThickness.SelectionChanged += new SelectionChangedEventHandler(cbThickness_SelectionChanged);

            FillGasThicknessList(gasMixture);
        }

        public void UpdateLanguage()
        {
            // The language is read from the settings on every call, so the owner can call this
            // again after the setting changes.
            string currentLanguage = GUI.Properties.Settings.Default.Language;
            lbThickness.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Thickness in mm", currentLanguage);
            lbAir.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Air", currentLanguage);
            lbArgon.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Argon", currentLanguage);
            lbCrypton.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Crypton", currentLanguage);
            lbXenon.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Xenon", currentLanguage);
            lbSF6.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("SF6", currentLanguage);
        }

        ///////////////////////Sliders
        void slSF6_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Whatever is left after the four gases goes to air, and the casts truncate, so 20.7
            // counts as 20. Example: with argon 60 and crypton 30, moving SF6 to 20 gives
            // 100-60-20-30-0 = -10, so air becomes 0 and SF6 is pulled back to 100-60-30-0 = 10. A
            // remainder of exactly 0 also takes the else path, which leaves SF6 unchanged.
            if (100 - (int)slArgon.Value - (int)slSF6.Value - (int)slCrypton.Value - (int)slXenon.Value > 0)
            {
                slAir.Value =
                    100 - (int)slArgon.Value - (int)slSF6.Value - (int)slCrypton.Value - (int)slXenon.Value;
            }
            else
            {
                slAir.Value = 0;
                slSF6.Value = 100 - (int)slArgon.Value - (int)slCrypton.Value - (int)slXenon.Value;
            }

            // Setting slAir.Value above raises slAir_ValueChanged, which also calls
            // UpdateGasRatio; this call runs after it and so sends the final values. The argument
            // order is air, argon, SF6, crypton, xenon, not the order in which the sliders are
            // checked.
            gasMixture.UpdateGasRatio((int)slAir.Value, (int)slArgon.Value, (int)slSF6.Value, (int)slCrypton.Value, (int)slXenon.Value);
        }

        void slXenon_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Same rule as the SF6 handler, with xenon as the slider pulled back when the gases
            // exceed 100.
            if (100 - (int)slArgon.Value - (int)slSF6.Value - (int)slCrypton.Value - (int)slXenon.Value > 0)
            {
                slAir.Value =
                    100 - (int)slArgon.Value - (int)slSF6.Value - (int)slCrypton.Value - (int)slXenon.Value;
            }
            else
            {
                slAir.Value = 0;
                slXenon.Value = 100 - (int)slArgon.Value - (int)slCrypton.Value - (int)slSF6.Value;
            }

            gasMixture.UpdateGasRatio((int)slAir.Value, (int)slArgon.Value, (int)slSF6.Value, (int)slCrypton.Value, (int)slXenon.Value);
        }

        void slCrypton_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Crypton version of the same balancing; crypton is the slider clamped when the other
            // gases leave no room.
            if (100 - (int)slArgon.Value - (int)slSF6.Value - (int)slCrypton.Value - (int)slXenon.Value > 0)
            {
                slAir.Value =
                    100 - (int)slArgon.Value - (int)slSF6.Value - (int)slCrypton.Value - (int)slXenon.Value;
            }
            else
            {
                slAir.Value = 0;
                slCrypton.Value = 100 - (int)slArgon.Value - (int)slXenon.Value - (int)slSF6.Value;
            }

            gasMixture.UpdateGasRatio((int)slAir.Value, (int)slArgon.Value, (int)slSF6.Value, (int)slCrypton.Value, (int)slXenon.Value);
        }

        void slArgon_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Argon version; when air cannot absorb the excess, argon is clamped to 100 minus
            // crypton, xenon and SF6.
            if (100 - (int)slArgon.Value - (int)slSF6.Value - (int)slCrypton.Value - (int)slXenon.Value > 0)
            {
                slAir.Value =
                    100 - (int)slArgon.Value - (int)slSF6.Value - (int)slCrypton.Value - (int)slXenon.Value;
            }
            else
            {
                slAir.Value = 0;
                slArgon.Value = 100 - (int)slCrypton.Value - (int)slXenon.Value - (int)slSF6.Value;
            }
           

            gasMixture.UpdateGasRatio((int)slAir.Value, (int)slArgon.Value, (int)slSF6.Value, (int)slCrypton.Value, (int)slXenon.Value);
        }

        void slAir_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // When the other four gases leave room, air is reset to their remainder, so dragging
            // the air slider on its own snaps back to that value.
            if (100 - (int)slArgon.Value - (int)slSF6.Value - (int)slCrypton.Value - (int)slXenon.Value > 0)
            {
                slAir.Value =
                    100 - (int)slArgon.Value - (int)slSF6.Value - (int)slCrypton.Value - (int)slXenon.Value;
            }
            else
            {
                slAir.Value = 0;
                slAir.Value = 100 - (int)slCrypton.Value - (int)slXenon.Value - (int)slSF6.Value - (int)slArgon.Value;
            }


            gasMixture.UpdateGasRatio((int)slAir.Value, (int)slArgon.Value, (int)slSF6.Value, (int)slCrypton.Value, (int)slXenon.Value);
        }


        void cbThickness_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is cleared, which leaves SelectedItem
            // null, and that case is ignored here.
            if (((ComboBox)sender).SelectedItem != null)
            {
                // Items are the doubles added in FillGasThicknessList, so the conversion keeps
                // the value unchanged.
                gasMixture.Thickness = Convert.ToDouble(((ComboBox)sender).SelectedItem);
                // The event is raised after the thickness is stored, so subscribers read the new
                // value from the mixture.
                GasChanged(gasMixture);
            }
        }


        private void FillGasThicknessList(GasMixture gas)
        {
            cbThickness.Items.Clear();


            //Get a list of the float thicknesses available
            double[] flThicknessList;

            // The controller decides which thicknesses fit this mixture, and the order it returns
            // is the order shown.
            flThicknessList = myController.GetGasThicknesses(gas).ToArray();

            for (int i = 0; i < flThicknessList.Length; i++)
            {
                cbThickness.Items.Add(flThicknessList[i]);
            }
            // This is an exact double comparison, so a stored 16.0 selects an item of 16. A value
            // that is not in the list leaves nothing selected and the mixture's thickness
            // untouched.
            foreach (double d in cbThickness.Items)
            {
                if (d == gas.Thickness)
                {
                    cbThickness.SelectedItem = d;
                }
            }
        }

        ///////////////////////Events

        protected virtual void GasChanged(GasMixture gas)
        {
            // Exceptions thrown by subscribers are swallowed, so they do not propagate into the
            // selection change.
            try
            {
                if (GasChangedEvent != null)
                {
                    MyGasEventArgs e = new MyGasEventArgs();
                    e.Gas = gas;
                    GasChangedEvent(this, e);
                }
            }
            catch { }
        }




        ///////////////////////Textboxes

        void tbArgon_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Empty text sets the slider to 0 but leaves the box empty, so the user can clear
                // it and type a new number.
                if (((TextBox)sender).Text != "")
                {
                    // Convert.ToInt32 throws on text such as abc or 12.5, or on a number too large
                    // for an int, and the catch turns any of these into 0. Example: 150 sets the
                    // slider to 100 and rewrites the box to 100, which raises this handler again
                    // and parses cleanly.
                    if (Convert.ToInt32(((TextBox)sender).Text) <= 100)
                    {
                        // Moving the slider runs its own ValueChanged handler, which may lower the
                        // value again to keep the total at 100.
                        slArgon.Value = (double)Convert.ToInt32(((TextBox)sender).Text);
                    }
                    else
                    {
                        slArgon.Value = 100;
                        tbArgon.Text = "100";
                    }
                }
                else
                {
                    slArgon.Value = 0;
                }
            }
            catch
            {
                slArgon.Value = 0;
                tbArgon.Text = "0";
            }
        }

        void tbXenon_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Same parsing and clamping as the argon box, driving the xenon slider.
                if (((TextBox)sender).Text != "")
                {
                    if (Convert.ToInt32(((TextBox)sender).Text) <= 100)
                    {
                        slXenon.Value = (double)Convert.ToInt32(((TextBox)sender).Text);
                    }
                    else
                    {
                        slXenon.Value = 100;
                        tbXenon.Text = "100";
                    }
                }
                else
                {
                    slXenon.Value = 0;
                }
            }
            catch
            {
                slXenon.Value = 0;
                tbXenon.Text = "0";
            }
        }

        void tbSF6_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Same parsing and clamping as the argon box, driving the SF6 slider.
                if (((TextBox)sender).Text != "")
                {
                    if (Convert.ToInt32(((TextBox)sender).Text) <= 100)
                    {
                        slSF6.Value = (double)Convert.ToInt32(((TextBox)sender).Text);
                    }
                    else
                    {
                        slSF6.Value = 100;
                        tbSF6.Text = "100";
                    }
                }
                else
                {
                    slSF6.Value = 0;
                }
            }
            catch
            {
                slSF6.Value = 0;
                tbSF6.Text = "0";
            }
        }

        void tbCrypton_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Same parsing and clamping as the argon box, driving the crypton slider.
                if (((TextBox)sender).Text != "")
                {
                    if (Convert.ToInt32(((TextBox)sender).Text) <= 100)
                    {
                        slCrypton.Value = (double)Convert.ToInt32(((TextBox)sender).Text);
                    }
                    else
                    {
                        slCrypton.Value = 100;
                        tbCrypton.Text = "100";
                    }
                }
                else
                {
                    slCrypton.Value = 0;
                }
            }
            catch
            {
                slCrypton.Value = 0;
                tbCrypton.Text = "0";
            }
        }



    }
}
