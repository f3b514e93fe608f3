/*
 * Shows a modal window where the user picks a slope from 0 to 90 and a location from the caller's
 * list, then stores both in the application settings when OK is pressed. The constructor fills
 * both combo boxes before selecting the saved values, and then UpdateLanguage sets the captions.
 * Cancel closes the window without touching the settings.
 */
using Torbedex.GlassConfigurator.WindowsController;
using Translator = Torbedex.GlassConfigurator.WindowsController.Language;
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace GUI.Dialogs
{
	/// <summary>
	/// Interaktionslogik für Randbedingungen.xaml
	/// </summary>
	public partial class Randbedingungen : Window
	{
		/// <summary>
		/// Read once in the constructor, so the captions do not follow later changes to the
		/// language setting.
		/// </summary>
		private string currentLanguage;

		public Randbedingungen(List<string> locations, bool hideLocation, bool DisableSlopeAdjustment)
		{
			InitializeComponent();
			
			if (hideLocation)
			{
				cbLocation.Visibility = System.Windows.Visibility.Collapsed;
			}

			if (hideLocation)
			{
				gbLocation.Visibility = System.Windows.Visibility.Collapsed;
			}

			currentLanguage = GUI.Properties.Settings.Default.Language;

			// The empty first entry gives a selectable "no location" choice, and a saved empty
			// Location matches it.
			cbLocation.Items.Add("");
			foreach (var location in locations)
			{
				cbLocation.Items.Add(location);
			}

			// Adds 91 boxed ints, 0 through 90 inclusive.
			for (int i = 0; i <= 90; i++)
			{
				cbSlope.Items.Add(i);
			}

			// Both selections must come after the items are added. Matching uses Equals, so a
			// saved Slope outside 0 to 90, or a Location not in the list, leaves that box with no
			// selection.
			this.cbSlope.SelectedItem = GUI.Properties.Settings.Default.Slope;
			this.cbLocation.SelectedItem = GUI.Properties.Settings.Default.Location;

			if (DisableSlopeAdjustment)
			{
				cbSlope.IsEnabled = false;
			}

			UpdateLanguage();
		}

		private void UpdateLanguage()
		{
			this.Title = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Randbedingungen", currentLanguage);

			gbSlope.Header = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Slope", currentLanguage);
			gbLocation.Header = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Location", currentLanguage);

			btOK.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("OK", currentLanguage);
			btCancel.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Cancel", currentLanguage);
		}

		private void btOK_Click(object sender, RoutedEventArgs e)
		{
			// Slope items are ints, so this round-trips them through their text. With nothing
			// selected (a saved value not in the lists, or the location hidden) the saved value stays.
			if (cbSlope.SelectedItem != null)
				GUI.Properties.Settings.Default.Slope = Convert.ToInt32(cbSlope.SelectedItem.ToString());
			if (cbLocation.SelectedItem != null)
				GUI.Properties.Settings.Default.Location = cbLocation.SelectedItem.ToString();
			GUI.Properties.Settings.Default.Save();

			// The caller's ShowDialog returns true only on this path.
			this.DialogResult = true;
			this.Close();
		}

		private void btCancel_Click(object sender, RoutedEventArgs e)
		{
			// The caller's ShowDialog returns false, and any selection changes are discarded.
			this.DialogResult = false;
			this.Close();
		}
	}
}
