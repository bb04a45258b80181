/*
 * Holds the display state of a panel that shows a delivery outcome, for Xamarin.Forms data
 * binding. Properties with backing fields raise PropertyChanged when set, so bound views refresh.
 * Setting Foto_label or Note_label also shows or hides that section through its visibility flag.
 * The plain auto-properties carry the record's data but raise no notifications.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace TalroRen
{
    public class Esitaview_viewModel : INotifyPropertyChanged
    {
        bool _stackLayout_esito_IsVisible;
        string _esito_label;
        bool _stackLayout_note_IsVisible;
        string _foto_label;
        string _note_label;
        bool _stackLayout_foto_IsVisible; 
        bool _stackLayout_firma_IsVisible;
        string _coloreElemento;

        public Esitaview_viewModel()
        {
            // These setters raise notifications for the esito and note sections. Foto and firma
            // keep the field default of false without one.
            StackLayout_esito_IsVisible = false;
            StackLayout_note_IsVisible = false;

            //colore di default del colore di sfondo del pannello
            ColoreElemento = "#ffffff";

        }

        public bool StackLayout_esito_IsVisible
        {
            get
            {
                return _stackLayout_esito_IsVisible;
            }

            set
            {
                _stackLayout_esito_IsVisible = value;
                OnPropertyChanged("StackLayout_esito_IsVisible");
            }
        }

        /// <summary>
        /// Returns the raw stored outcome text, without the prefix that Esito_label adds. No
        /// notification is raised under this name, so bindings to it do not refresh when
        /// Esito_label is set.
        /// </summary>
        public string esito
        {
            get
            {
                return _esito_label;
            }
        }

        public string Esito_label
        {
            get
            {
                // Adds the prefix only if the text does not already contain it. For example,
                // "Consegnato" gives "Esito: Consegnato", while "Esito: Consegnato" is returned
                // unchanged. Null stays null.
                if (_esito_label != null && !_esito_label.Contains("Esito:"))
                {
                    return ("Esito: " + _esito_label);
                }
                else
                    return _esito_label;
            }

            set
            {
                _esito_label = value;
                OnPropertyChanged("Esito_label");
            }
        }

        public bool StackLayout_note_IsVisible
        {
            get
            {
                return _stackLayout_note_IsVisible;
            }

            set
            {
                _stackLayout_note_IsVisible = value;
                OnPropertyChanged("StackLayout_note_IsVisible");
            }
        }

        public string Foto_label
        {
            get
            {
                // Uses the same prefix rule as Esito_label. For example, "img.jpg" gives "Foto:
                // img.jpg".
                if (_foto_label != null && !_foto_label.Contains("Foto:"))
                {
                    return ("Foto: " + _foto_label);
                }
                else
                    return _foto_label;
            }

            set
            {
                _foto_label = value;

                // Visibility depends only on null, so an empty string still shows the photo
                // section. Its notification fires before the one for Foto_label.
                if (value != null)
                    StackLayout_foto_IsVisible = true;
                else
                    StackLayout_foto_IsVisible = false;

                OnPropertyChanged("Foto_label");
            }
        }

        public string Note_label
        {
            get
            {
                return _note_label;
            }
            set
            {
                _note_label = value;

                // Follows the same null rule as Foto_label, but the note text is shown without a
                // prefix.
                if (value != null)
                    StackLayout_note_IsVisible = true;
                else
                    StackLayout_note_IsVisible = false;

                OnPropertyChanged("Note_label");
            }
        }

        /// <summary>
        /// These auto-properties raise no PropertyChanged, so a view bound to them keeps the value
        /// it first read.
        /// </summary>
        public Deliveries cliente { get; set; }
        public string idDDT { get; set; }
        public string idEsito { get; set; }
        public string idSottoesito { get; set; }
        public string note { get; set; }
        public string foto { get; set; }
        public string chifirma { get; set; }
        public string nameSignatureFile { get; set; }
        public string signature { get; set; }
        public string data { get; set; }
        public string ora { get; set; }
        public Point[] signaturePoints { get; set; }

        public bool StackLayout_foto_IsVisible
        {
            get
            {
                return _stackLayout_foto_IsVisible;
            }

            set
            {
                _stackLayout_foto_IsVisible = value;
                OnPropertyChanged("StackLayout_foto_IsVisible");
            }
        }

        public bool StackLayout_firma_IsVisible
        {
            get
            {
                return _stackLayout_firma_IsVisible;
            }

            set
            {
                _stackLayout_firma_IsVisible = value;
                OnPropertyChanged("StackLayout_firma_IsVisible");
            }
        }

        /// <summary>
        /// Holds the panel background as a colour string. The constructor sets it to "#ffffff".
        /// </summary>
        public string ColoreElemento
        {
            get
            {
                return _coloreElemento;
            }
            set
            {
                _coloreElemento = value;
                OnPropertyChanged("ColoreElemento");
            }
        }

        /// <summary>
        /// Differs from ColoreElemento only in case and has its own storage. Writing either one
        /// leaves the other unchanged, and this one raises no notification.
        /// </summary>
        public string coloreElemento { get; set; }

        /// <summary>
        /// The names passed in are string literals. They must match the property names exactly, or
        /// bound views will not refresh. If nothing has subscribed to PropertyChanged, no event is
        /// raised.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
