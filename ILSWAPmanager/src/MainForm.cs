/*
 * Edits a list of records keyed by MAC address. Records are loaded at startup, shown in a
 * ListView, copied into the text boxes when a row is selected, and added, updated or deleted from
 * those boxes. Every change rebuilds the list from records.
 */
using System;
using System.Windows.Forms;

namespace ILSWAPmanager
{
    public partial class MainForm : Form
    {
        private Records records = new Records();

        public MainForm()
        {
            InitializeComponent();
            // A load failure is reported but does not stop the form from opening.
            try
            {
                records.Load();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not read " + records.fixfile + ": " + ex.Message, "ILSWAPmanager");
            }
            RefreshList();
        }

        private void RefreshList()
        {
            listViewRecords.Items.Clear();
            // GetFirst and GetNext walk records in their own order and end at null, so list rows
            // follow that order.
            for (Record rec = records.GetFirst(); rec != null; rec = records.GetNext())
            {
                ListViewItem item = new ListViewItem(rec.MacAddress);
                item.SubItems.Add(rec.Complete ? "X" : "");
                item.SubItems.Add(rec.Description);
                item.SubItems.Add(rec.LocationID);
                item.SubItems.Add(rec.Latitude.ToString());
                item.SubItems.Add(rec.Longitude.ToString());
                item.SubItems.Add(rec.Altitude.ToString());
                listViewRecords.Items.Add(item);
            }
        }

        private void listViewRecords_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The event also fires when the selection is cleared, so an empty selection is
            // ignored.
            if (listViewRecords.SelectedIndices.Count == 0)
                return;
            // The row index is used as the record index, which holds because RefreshList built the
            // rows in record order.
            Record rec = records.GetRecord(listViewRecords.SelectedIndices[0]);
            textBoxMacAddress.Text = rec.MacAddress;
            checkBoxComplete.Checked = rec.Complete;
            textBoxDescription.Text = rec.Description;
            textBoxLocationID.Text = rec.LocationID;
            textBoxLatitude.Text = rec.Latitude.ToString();
            textBoxLongitude.Text = rec.Longitude.ToString();
            textBoxAltitude.Text = rec.Altitude.ToString();
        }

        private void buttonAddUpdate_Click(object sender, EventArgs e)
        {
            Double lat, lon;
            Single alt;
            // All three fields must parse before anything changes; an altitude of "12.5m" fails,
            // and nothing is added.
            if (!Double.TryParse(textBoxLatitude.Text, out lat) || !Double.TryParse(textBoxLongitude.Text, out lon)
                || !Single.TryParse(textBoxAltitude.Text, out alt))
            {
                MessageBox.Show("Latitude, longitude and altitude must be numbers.", "ILSWAPmanager");
                return;
            }
            // The MAC text is the key: a result of -1 from Exist counts as absent and adds a
            // record, and any other result updates it.
            if (records.Exist(textBoxMacAddress.Text) != -1)
                records.Update(textBoxMacAddress.Text, checkBoxComplete.Checked, textBoxDescription.Text, textBoxLocationID.Text, lat, lon, alt);
            else
                records.Add(textBoxMacAddress.Text, checkBoxComplete.Checked, textBoxDescription.Text, textBoxLocationID.Text, lat, lon, alt);
            RefreshList();
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // Deletes by the typed MAC, not by the selected row.
            records.Delete(textBoxMacAddress.Text);
            RefreshList();
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            // The file is written sorted, and the refresh afterwards keeps row indices matching
            // the new order.
            records.Sort();
            try
            {
                records.Save();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not save " + records.fixfile + ": " + ex.Message, "ILSWAPmanager");
            }
            RefreshList();
        }
    }
}
