using System;
using System.Globalization;

namespace TalroRen
{
    /// <summary>
    /// Totals shown on Home. Each number's setter also raises its Label_ caption, so the page
    /// shows e.g. "Peso: 12.5 KG" as soon as the weight changes.
    /// </summary>
    public class Homepage_viewModel : Page_viewModel
    {
        /// <summary>
        /// All totals start at 0: before any set the labels read e.g. "Colli: 0", and both
        /// _IsVisible flags are false.
        /// </summary>
        int _spedizioni_daConsegnare;
        double _spedizioni_peso;
        int _spedizioni_colli;
        double _spedizioni_contrassegno;
        double _spedizioni_totKm;
        int _esitate_consegnate;
        double _esitate_peso;
        int _esitate_colli;
        double _esitate_contrassegno;
        int _esitiDaInviare;
        int _fotoDaInviare;

        public int Spedizioni_daConsegnare
        {
            get
            {
                return _spedizioni_daConsegnare;
            }
            set
            {
                // Every assignment raises both events, even when the value is unchanged.
                _spedizioni_daConsegnare = value;
                // These names are literal strings that must match the property names exactly; a
                // renamed Label_ property would keep its old text on screen without any error.
                OnPropertyChanged("Spedizioni_daConsegnare");
                OnPropertyChanged("Label_spedizioni_daConsegnare");
            }
        }

        public double Spedizioni_peso
        {
            get
            {
                return _spedizioni_peso;
            }
            set
            {
                _spedizioni_peso = value;
                OnPropertyChanged("Spedizioni_peso");
                OnPropertyChanged("Label_spedizioni_peso");
            }
        }

        public int Spedizioni_colli
        {
            get
            {
                return _spedizioni_colli;
            }
            set
            {
                _spedizioni_colli = value;
                OnPropertyChanged("Spedizioni_colli");
                OnPropertyChanged("Label_spedizioni_colli");
            }
        }

        public double Spedizioni_contrassegno
        {
            get
            {
                return _spedizioni_contrassegno;
            }
            set
            {
                _spedizioni_contrassegno = value;
                OnPropertyChanged("Spedizioni_contrassegno");
                OnPropertyChanged("Label_spedizioni_contrassegno");
            }
        }

        public double Spedizioni_totKm
        {
            get
            {
                return _spedizioni_totKm;
            }
            set
            {
                _spedizioni_totKm = value;
                OnPropertyChanged("Spedizioni_totKm");
                OnPropertyChanged("Label_spedizioni_totKm");
            }
        }

        public int Esitate_consegnate
        {
            get
            {
                return _esitate_consegnate;
            }
            set
            {
                _esitate_consegnate = value;
                OnPropertyChanged("Esitate_consegnate");
                OnPropertyChanged("Label_esitate_consegnate");
            }
        }

        public double Esitate_peso
        {
            get
            {
                return _esitate_peso;
            }
            set
            {
                _esitate_peso = value;
                OnPropertyChanged("Esitate_peso");
                OnPropertyChanged("Label_esitate_peso");
            }
        }

        public int Esitate_colli
        {
            get
            {
                return _esitate_colli;
            }
            set
            {
                _esitate_colli = value;
                OnPropertyChanged("Esitate_colli");
                OnPropertyChanged("Label_esitate_colli");
            }
        }

        public double Esitate_contrassegno
        {
            get
            {
                return _esitate_contrassegno;
            }
            set
            {
                _esitate_contrassegno = value;
                OnPropertyChanged("Esitate_contrassegno");
                OnPropertyChanged("Label_esitate_contrassegno");
            }
        }

        /// <summary>
        /// Outcomes queued and not yet accepted by the server.
        /// </summary>
        public int EsitiDaInviare
        {
            get
            {
                return _esitiDaInviare;
            }
            set
            {
                _esitiDaInviare = value;
                OnPropertyChanged("EsitiDaInviare");
                OnPropertyChanged("Label_esitiDaInviare");
                // Raised too, so the caption hides again once the count drops back to 0.
                OnPropertyChanged("Label_esitiDaInviare_IsVisible");
            }
        }

        /// <summary>
        /// Photos and signatures not yet uploaded.
        /// </summary>
        public int FotoDaInviare
        {
            get
            {
                return _fotoDaInviare;
            }
            set
            {
                _fotoDaInviare = value;
                OnPropertyChanged("FotoDaInviare");
                OnPropertyChanged("Label_fotoDaInviare");
                OnPropertyChanged("Label_fotoDaInviare_IsVisible");
            }
        }

        public string Label_spedizioni_daConsegnare { get { return "Da consegnare: " + Spedizioni_daConsegnare; } }
        /// <summary>
        /// Goes through Numero, so 12.3456 reads "Peso: 12.35 KG"; the int counts are concatenated
        /// as they are.
        /// </summary>
        public string Label_spedizioni_peso { get { return "Peso: " + Numero(Spedizioni_peso) + " KG"; } }
        public string Label_spedizioni_colli { get { return "Colli: " + Spedizioni_colli; } }
        public string Label_spedizioni_contrassegno { get { return "Contrassegno: " + Numero(Spedizioni_contrassegno) + " €"; } }
        public string Label_spedizioni_totKm { get { return "Km totali: " + Numero(Spedizioni_totKm); } }
        public string Label_esitate_consegnate { get { return "Consegnate: " + Esitate_consegnate; } }
        public string Label_esitate_peso { get { return "Peso: " + Numero(Esitate_peso) + " KG"; } }
        public string Label_esitate_colli { get { return "Colli: " + Esitate_colli; } }
        public string Label_esitate_contrassegno { get { return "Contrassegno: " + Numero(Esitate_contrassegno) + " €"; } }
        public string Label_esitiDaInviare { get { return "Esiti da inviare: " + EsitiDaInviare; } }
        /// <summary>
        /// Shown only for a positive count; 0 or a negative count hides the line.
        /// </summary>
        public bool Label_esitiDaInviare_IsVisible { get { return EsitiDaInviare > 0; } }
        public string Label_fotoDaInviare { get { return "Foto da inviare: " + FotoDaInviare; } }
        public bool Label_fotoDaInviare_IsVisible { get { return FotoDaInviare > 0; } }

        /// <summary>
        /// Two decimals at most, with a dot on any device: 12.5 shows as "12.5", and the
        /// leftovers of repeated sums and subtractions do not show. Adding 0.0 turns a rounded
        /// -0 into 0, so it does not show as "-0".
        /// </summary>
        private static string Numero(double value)
        {
            // Math.Round rounds an exact midpoint to the even digit here: 2.125 gives 2.12, not
            // 2.13.
            return (Math.Round(value, 2) + 0.0).ToString(CultureInfo.InvariantCulture);
        }
    }
}
