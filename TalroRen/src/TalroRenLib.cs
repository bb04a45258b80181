using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace TalroRen
{
    /// <summary>
    /// Checks and counts on the delivery list, and the links Infopage opens.
    /// </summary>
    public class TalroRenLib
    {
        /// <summary>
        /// True when now is not before last and at most minutes after it. Both times are HHmmss
        /// of the same day, e.g. "143000" is 70 minutes after "132000". A time that does not
        /// parse gives false.
        /// </summary>
        public bool checkOrario(string now, string last, int minutes)
        {
            if (!DateTime.TryParseExact(now, "HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime adesso)
                || !DateTime.TryParseExact(last, "HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime ultimo))
            {
                return false;
            }
            return adesso >= ultimo && adesso - ultimo <= TimeSpan.FromMinutes(minutes);
        }

        /// <summary>
        /// Marks as esitato the documents the server already holds an outcome for, and a client
        /// as esitato when all its documents are.
        /// </summary>
        public void checkBorderau(List<Deliveries> clienti)
        {
            foreach (var cliente in clienti)
            {
                if (cliente.document == null) continue;
                foreach (var doc in cliente.document)
                {
                    if (doc.checkedbyserver) doc.esitato = true;
                }
                cliente.esitato = cliente.document.Count > 0 && cliente.document.All(d => d.esitato);
            }
        }

        /// <summary>
        /// Merges the fresh list into the old one, which keeps its local flags and outcomes: new
        /// clients and documents are added, and documents the server has now checked become
        /// esitato. When anything changed and Home is open, its totals are counted again.
        /// Returns whether anything changed.
        /// </summary>
        public bool checkListe(Delivery old, Delivery fresh)
        {
            if (old == null || fresh == null || fresh.delivery == null) return false;
            checkBorderau(fresh.delivery);

            bool changed = false;
            if (old.delivery == null)
            {
                old.delivery = new List<Deliveries>();
            }
            foreach (var nuovo in fresh.delivery)
            {
                var cliente = old.delivery.FirstOrDefault(c => c.id == nuovo.id);
                if (cliente == null)
                {
                    old.delivery.Add(nuovo);
                    changed = true;
                    continue;
                }
                if (nuovo.document == null) continue;
                if (cliente.document == null) cliente.document = new List<DDT>();
                foreach (var nuovoDoc in nuovo.document)
                {
                    var doc = cliente.document.FirstOrDefault(d => d.id == nuovoDoc.id);
                    if (doc == null)
                    {
                        cliente.document.Add(nuovoDoc);
                        changed = true;
                    }
                    else if (nuovoDoc.checkedbyserver && !doc.esitato)
                    {
                        doc.checkedbyserver = true;
                        doc.esitato = true;
                        changed = true;
                    }
                }
                bool esitato = cliente.document.Count > 0 && cliente.document.All(d => d.esitato);
                if (cliente.esitato != esitato)
                {
                    cliente.esitato = esitato;
                    changed = true;
                }
            }

            if (changed && VELLENO.home_viewModel != null)
            {
                countTotals(old, VELLENO.home_viewModel);
            }
            return changed;
        }

        /// <summary>
        /// Fills every number of the Home view model from the list: esitato clients and documents
        /// count as delivered, the rest as still to deliver. Weight and cash are read with the
        /// invariant culture, so "12.5" is 12.5 on any device.
        /// </summary>
        public void countTotals(Delivery deliv, Homepage_viewModel viewModel)
        {
            int daConsegnare = 0, consegnate = 0, colli = 0, esitateColli = 0;
            double peso = 0, contrassegno = 0, esitatePeso = 0, esitateContrassegno = 0;

            foreach (var cliente in deliv.delivery ?? new List<Deliveries>())
            {
                if (cliente.esitato) consegnate++; else daConsegnare++;
                if (cliente.document == null) continue;
                foreach (var doc in cliente.document)
                {
                    if (doc.esitato)
                    {
                        esitatePeso += ToDouble(doc.weight);
                        esitateColli += doc.boxes;
                        esitateContrassegno += ToDouble(doc.cash);
                    }
                    else
                    {
                        peso += ToDouble(doc.weight);
                        colli += doc.boxes;
                        contrassegno += ToDouble(doc.cash);
                    }
                }
            }

            viewModel.Spedizioni_daConsegnare = daConsegnare;
            viewModel.Spedizioni_peso = peso;
            viewModel.Spedizioni_colli = colli;
            viewModel.Spedizioni_contrassegno = contrassegno;
            viewModel.Esitate_consegnate = consegnate;
            viewModel.Esitate_peso = esitatePeso;
            viewModel.Esitate_colli = esitateColli;
            viewModel.Esitate_contrassegno = esitateContrassegno;

            viewModel.EsitiDaInviare = VELLENO.package != null ? VELLENO.package.Count : 0;
            viewModel.FotoDaInviare = (VELLENO.pathList != null ? VELLENO.pathList.Count : 0)
                + (VELLENO.signatureList != null ? VELLENO.signatureList.Count : 0);

            if (VELLENO.infoDeliv != null && VELLENO.infoDeliv.info != null && VELLENO.infoDeliv.info.Count > 0)
            {
                viewModel.Spedizioni_totKm = ToDouble(VELLENO.infoDeliv.info[0].km);
            }
        }

        /// <summary>
        /// True when text is not empty and holds only the digits 0-9.
        /// </summary>
        public bool isNumeric(string text)
        {
            return !string.IsNullOrEmpty(text) && text.All(c => c >= '0' && c <= '9');
        }

        /// <summary>
        /// Opens the page in the device's browser. A failure is thrown to the caller.
        /// </summary>
        public void OpenUrl(string url)
        {
            Device.OpenUri(new Uri(url));
        }

        /// <summary>
        /// Opens a new mail to address in the device's mail client. A failure is thrown to the
        /// caller, which tells the user.
        /// </summary>
        public void SendMail(string address)
        {
            Device.OpenUri(new Uri("mailto:" + address));
        }

        /// <summary>
        /// A missing or malformed number counts as 0.
        /// </summary>
        private static double ToDouble(string value)
        {
            double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result);
            return result;
        }
    }
}
