/*
 * Records delivery outcomes in one of two modes: a single document, saved locally, or a whole
 * delivery, sent to the server. Taps on the outcome, photo, note and signature areas open child
 * screens or popups that fill the shared Esitaview_viewModel and VELLENO.package_temp. The
 * constructor picks the mode from whichever page view model is passed, and hides the buttons that
 * belong to the other mode. The save tap disables the detail page before running Invia_singola,
 * and the send tap disables the DDT page before running Invia_tutte. Each of these two methods
 * re-enables that page when it ends.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using zxing = ZXing.Mobile;
using ZXing.Common;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Extensions;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms;

namespace TalroRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Esitaview : ContentView
    {
        /// <summary>
        /// Handlers read this field when they run, so after Reset the child screens receive the new
        /// instance.
        /// </summary>
        public Esitaview_viewModel viewModel;
        /// <summary>
        /// The delivery whose document list CheckSalvati and Invia_tutte walk.
        /// </summary>
        private Deliveries cliente;
        /// <summary>
        /// Only one of the two page view models is assigned by the constructor; the other stays
        /// null, and the buttons that would use it are hidden.
        /// </summary>
        public Ddtpage_viewModel ddtpage_viewModel;
        public Detailpage_viewModel detailpage_viewModel;
        /// <summary>
        /// When ddtviewmodel is null, detailviewmodel must not be null, because its documento.id is
        /// read at once.
        /// </summary>
        public Esitaview(Deliveries cliente,
                         Ddtpage_viewModel ddtviewmodel = null,
                         Detailpage_viewModel detailviewmodel = null)
        {
            InitializeComponent();
            viewModel = new Esitaview_viewModel();
            BindingContext = viewModel;

            this.cliente = cliente;

            viewModel.cliente = cliente;
            // A null ddtviewmodel selects single-document mode: signature and send are hidden and
            // only save is offered. Otherwise save is hidden and the whole delivery can be sent.
            if(ddtviewmodel == null)
            {
                detailpage_viewModel = detailviewmodel;
                // Ties the outcome in the view model to this one document.
                viewModel.idDDT = detailpage_viewModel.documento.id;
                firma_stacklayout.IsVisible = false;
                firma_boxview.IsVisible = false;
                invia_stacklayout.IsVisible = false;
            }
            else
            {
                ddtpage_viewModel = ddtviewmodel;
                salva_stacklayout.IsVisible = false;
            }


            esita_stacklayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Every tap handler dims its area to 0.4 and fades it back over 250 ms as
                    // feedback. The fade is not awaited, so navigation starts at once.
                    esita_stacklayout.Opacity = 0.4;
                    esita_stacklayout.FadeTo(1, 250);
                    // The outcome, photo and note screens share VELLENO.package_temp, so it is created
                    // on first use and kept across taps.
                    if (VELLENO.package_temp == null)
                    {
                        VELLENO.package_temp = new Esito();
                    }
                    // The outcome screen receives this view model and VELLENO.param.resultsDef.
                    Navigation.PushAsync(new Esitipage(viewModel, VELLENO.param.resultsDef, null));
                }),
                NumberOfTapsRequired = 1
            });

            foto_stacklayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    foto_stacklayout.Opacity = 0.4;
                    foto_stacklayout.FadeTo(1, 250);

                    // Checks run in order: camera, then storage read, then storage write, then
                    // camera hardware. The first failure shows an alert and stops, so the camera
                    // page opens only when all of them pass.
                    if (!await VELLENO.CheckPermission(new Permissions.Camera()))
                    {
                        await Application.Current.MainPage.DisplayAlert("Permesso negato", "Hai negato a questa app di accedere alla fotocamera. Controllare i permessi e riprovare", "OK");
                        return;
                    }

                    if (!await VELLENO.CheckPermission(new Permissions.StorageRead()) || !await VELLENO.CheckPermission(new Permissions.StorageWrite()))
                    {
                        await Application.Current.MainPage.DisplayAlert("Permesso negato", "Hai negato a questa app di usare la memoria del dispositivo. Controllare i permessi e riprovare", "OK");
                        return;
                    }

                    if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable ||
                    !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)

                    {
                        await Application.Current.MainPage.DisplayAlert("Errore", "Impossibile avviare la fotocamera", "OK");
                        return;
                    }

                    // Same lazy creation as in the outcome tap, since the camera page may be
                    // reached first.
                    if (VELLENO.package_temp == null)
                    {
                        VELLENO.package_temp = new Esito();
                    }

                    await Navigation.PushAsync(new Camerapage(viewModel, null));
                }),
                NumberOfTapsRequired = 1
            });

            note_stacklayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    note_stacklayout.Opacity = 0.4;
                    note_stacklayout.FadeTo(1, 250);
                    // The shared popup slot is overwritten on each tap, so only the most recent
                    // note or signature popup is held in VELLENO.popup.
                    VELLENO.popup = new Notepopupview(viewModel);
                    await Navigation.PushPopupAsync(VELLENO.popup);
                }),
                NumberOfTapsRequired = 1
            });

            firma_stacklayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    firma_stacklayout.Opacity = 0.4;
                    firma_stacklayout.FadeTo(1, 250);
                    // Reachable only in delivery mode; the constructor hides this area in
                    // single-document mode.
                    VELLENO.popup = new Firmapopupview(viewModel);
                    await Navigation.PushPopupAsync(VELLENO.popup);
                }),
                NumberOfTapsRequired = 1
            });
            salva_stacklayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    salva_stacklayout.Opacity = 0.4;
                    salva_stacklayout.FadeTo(1, 250);

                    // Saving needs both the outcome and the sub-outcome; either one missing blocks
                    // it.
                    if (viewModel.idEsito == null || viewModel.idSottoesito == null)
                    {
                        await Application.Current.MainPage.DisplayAlert("Attenzione",
                        "Attenzione, esitare il documento prima di salvare.", "OK");
                        return;
                    }

                    // The page is locked here, and Invia_singola unlocks it. Invia_singola is
                    // async void and not awaited, so this handler returns before the save
                    // completes.
                    detailpage_viewModel.Page_IsEnabled = false;
                    detailpage_viewModel.Page_Opacity = 0.5;
                    detailpage_viewModel.IsBusy = true;

                    Invia_singola();


                }),
                NumberOfTapsRequired = 1
            });
            invia_stacklayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    invia_stacklayout.Opacity = 0.4;
                    invia_stacklayout.FadeTo(1, 250);

                    // When some document was saved with its own outcome and not yet sent, sending
                    // is allowed without a view-level outcome. Otherwise both ids are required.
                    if (!CheckSalvati(cliente))
                    {
                        if (viewModel.idEsito == null || viewModel.idSottoesito == null)
                        {
                            await Application.Current.MainPage.DisplayAlert("Attenzione",
                            "Attenzione, prima di inviare è necessario esitare i documenti.", "OK");
                            return;
                        }
                    }
                    bool response = await Application.Current.MainPage.DisplayAlert("Conferma invio",
                                                                                    "Inoltrare l'esito inserito?",
                                                                                    "OK",
                                                                                    "No");
                    // Answering "No" leaves the view and the page unchanged.
                    if (response == true)
                    {
                        // Hides every summary section before sending, since these values are about
                        // to be submitted.
                        viewModel.StackLayout_esito_IsVisible = false;
                        viewModel.StackLayout_foto_IsVisible = false;
                        viewModel.StackLayout_note_IsVisible = false;
                        viewModel.StackLayout_firma_IsVisible = false;

                        ddtpage_viewModel.Page_IsEnabled = false;
                        ddtpage_viewModel.Page_Opacity = 0.5;
                        ddtpage_viewModel.IsBusy = true;

                        // Not awaited; Invia_tutte restores the DDT page state when it finishes.
                        Invia_tutte();

                    }


                })
            });
            // In single-document mode, a previously saved document has its stored outcome, note,
            // photo and signature loaded back, so the summary shows them.
            if (detailpage_viewModel != null)
            {
                if (detailpage_viewModel.documento.salvato)
                {
                    viewModel.idEsito = detailpage_viewModel.documento.idEsito;
                    viewModel.coloreElemento = detailpage_viewModel.documento.colorEsito;
                    viewModel.ColoreElemento = detailpage_viewModel.documento.colorEsito;
                    viewModel.idSottoesito = detailpage_viewModel.documento.idSottoesito;
                    viewModel.Esito_label = detailpage_viewModel.documento.esito;
                    viewModel.note = detailpage_viewModel.documento.note;
                    viewModel.foto = detailpage_viewModel.documento.foto;
                    viewModel.chifirma = detailpage_viewModel.documento.chifirma;
                    viewModel.signature = detailpage_viewModel.documento.signature;
                    viewModel.StackLayout_esito_IsVisible = true;

                    // Photo and note sections appear only for non-empty values. The signature
                    // section needs both a signer name and signature data.
                    if (!string.IsNullOrEmpty(viewModel.foto))
                        viewModel.StackLayout_foto_IsVisible = true;

                    if (!string.IsNullOrEmpty(viewModel.note))
                        viewModel.StackLayout_note_IsVisible = true;

                    if (!string.IsNullOrEmpty(viewModel.chifirma) && !string.IsNullOrEmpty(viewModel.signature))
                        viewModel.StackLayout_firma_IsVisible = true;

                }
            }


        }

        /// <summary>
        /// Returns true at the first document that is saved but not yet sent with an outcome, and
        /// false for an empty list. Example: documents [saved+esitato, saved] gives true at the
        /// second one.
        /// </summary>
        public bool CheckSalvati(Deliveries cliente)
        {
            bool check = false;
            foreach (DDT documento in cliente.document)
            {
                if (documento.salvato && !documento.esitato)
                {
                    check = true;
                    break;
                }
            }
            return check;
        }
        /// <summary>
        /// Swaps in a fresh view model, dropping any outcome, photo, note and signature entered. It
        /// keeps the delivery and, in single-document mode, the document id. Button visibility set
        /// by the constructor is not touched.
        /// </summary>
        public void Reset()
        {
            viewModel = new Esitaview_viewModel();
            BindingContext = viewModel;

            viewModel.cliente = cliente;
            if (ddtpage_viewModel == null)
            {
                viewModel.idDDT = detailpage_viewModel.documento.id;

            }
        }
        /// <summary>
        /// Runs the save path without the busy setup done by the save tap. detailpage_viewModel
        /// must not be null.
        /// </summary>
        public void Salva()
        {
            Invia_singola();
        }

        /// <summary>
        /// Passes the document id to VELLENO.UpdateList, then writes VELLENO.deliv under "deliv".
        /// Afterwards it flags the delivery as holding saved documents and unlocks the detail page.
        /// It pops back only while the detail page is current.
        /// </summary>
        private async void Invia_singola()
        {
            VELLENO.UpdateList(viewModel, cliente, detailpage_viewModel.documento.id);

            VELLENO.SerializeObject(VELLENO.deliv, "deliv");

            cliente.contieneSalvati = true;
            detailpage_viewModel.IsBusy = false;
            detailpage_viewModel.Page_Opacity = 1;
            detailpage_viewModel.Page_IsEnabled = true;

            if (VELLENO.curPage == VELLENO.Page.DetailDDT)
            {
                await Navigation.PopAsync();
            }


        }
        /// <summary>
        /// Builds one Esito per document still to be sent and queues photos and the signature. It
        /// persists the lists, starts the picture upload, posts the package, and finally unlocks
        /// the DDT page.
        /// </summary>
        private async void Invia_tutte()
        {
            bool esitatutte = false;

            Esito esito;

            // One timestamp is shared by all records; for example 14:05:09 becomes time "140509",
            // with date in yyyyMMdd form.
            DateTime dt = DateTime.Now;
            string date = dt.ToString("yyyyMMdd");
            string time = dt.ToString("HHmmss");

            viewModel.data = date;
            viewModel.ora = time;

            // Starts as 0,0. With location permission denied it stays so, and the alerts shown do
            // not stop the send.
            double[] coord = new double[2];
            if (await VELLENO.CheckPermission(new Permissions.LocationWhenInUse()))
            {
                string result = await VELLENO.getGPS(coord);
                if (result != "OK")
                {
                    await Application.Current.MainPage.DisplayAlert("GPS", result, "OK");
                }
            }
                
            else
            {
                await Application.Current.MainPage.DisplayAlert("Permesso GPS", "Le coordinate gps non sono state acquisite. Controllare i permessi GPS", "OK");
            }
                
            double lat = coord[0];
            double lon = coord[1];

            // With a view-level outcome, every document not yet esitato gets a record. Unsaved
            // ones take the view's outcome and note with multipleResults true. Saved ones keep
            // their own values and photo with multipleResults false. Example: A esitato, B saved,
            // C unsaved gives two records, for B and C.
            if (viewModel.idEsito != null)
            {
                esitatutte = true;
                foreach (DDT ddt in cliente.document)
                {
                    if (!ddt.esitato)
                    {
                        esito = new Esito();
                        esito.deliveryid = cliente.id;
                        esito.documentid = ddt.id;
                        esito.date = date;
                        esito.time = time;
                        esito.lat = lat;
                        esito.lon = lon;
                        esito.signature = viewModel.chifirma;

                        if (!ddt.salvato)
                        {
                            esito.resultsDefid = viewModel.idEsito;
                            esito.resultsDef2id = viewModel.idSottoesito;
                            esito.note = viewModel.note;
                            esito.multipleResults = true;
                        }
                        else
                        {
                            esito.resultsDefid = ddt.idEsito;
                            esito.resultsDef2id = ddt.idSottoesito;
                            esito.note = ddt.note;
                            esito.multipleResults = false;
                            if (ddt.foto != null)
                            {

                                VELLENO.pathList.Add(ddt.fotoPath);
                                VELLENO.home_viewModel.FotoDaInviare = VELLENO.home_viewModel.FotoDaInviare + 1;
                                VELLENO.SerializeObject(VELLENO.pathList, "pathList");

                            }
                        }
                        // Marks the document as queued for sending.
                        ddt.dainviare = true;
                        VELLENO.package.Add(esito);
                    }

                }
                // The view's photo is a file name joined to VELLENO.Folder, whereas a saved
                // document's fotoPath is queued as is. This branch alone queues the view photo.
                if (viewModel.foto != null)
                {
                    VELLENO.pathList.Add(Path.Combine(VELLENO.Folder, viewModel.foto));
                    VELLENO.home_viewModel.FotoDaInviare = VELLENO.home_viewModel.FotoDaInviare + 1;
                    VELLENO.SerializeObject(VELLENO.pathList, "pathList");

                }
            }
            else
            {
                // Without a view-level outcome, only saved documents not yet esitato are sent,
                // each with its own outcome and note. In the earlier example, only B is sent.
                foreach (DDT ddt in cliente.document)
                {
                    if (!ddt.esitato && ddt.salvato)
                    {
                        esito = new Esito();
                        esito.deliveryid = cliente.id;
                        esito.documentid = ddt.id;
                        esito.date = date;
                        esito.time = time;
                        esito.lat = lat;
                        esito.lon = lon;
                        esito.signature = viewModel.chifirma;
                        esito.resultsDefid = ddt.idEsito;
                        esito.resultsDef2id = ddt.idSottoesito;
                        esito.note = ddt.note;
                        esito.multipleResults = false;

                        if (ddt.foto != null)
                        {

                            VELLENO.pathList.Add(ddt.fotoPath);
                            VELLENO.home_viewModel.FotoDaInviare = VELLENO.home_viewModel.FotoDaInviare + 1;
                            VELLENO.SerializeObject(VELLENO.pathList, "pathList");

                        }
                        VELLENO.package.Add(esito);
                        ddt.dainviare = true;
                    }

                }
            }



            // The signature is keyed by its full file path and counted in the same FotoDaInviare
            // counter as photos.
            if (viewModel.signature != null)
            {
                VELLENO.signatureList.Add(Path.Combine(VELLENO.Folder, viewModel.nameSignatureFile), viewModel.signature);
                VELLENO.home_viewModel.FotoDaInviare = VELLENO.home_viewModel.FotoDaInviare + 1;
                VELLENO.SerializeObject(VELLENO.signatureList, "signatureList");
            }

            // Called without a document id, unlike the single save.
            VELLENO.UpdateList(viewModel, cliente);

            // The delivery list and the package are written to storage before any upload starts.
            VELLENO.SerializeObject(VELLENO.deliv, "deliv");

            VELLENO.SerializeObject(VELLENO.package, "package");

            // The picture upload runs on a separate task and is not awaited, so the results post
            // below does not wait for it.
            Task.Factory.StartNew(async () => await VELLENO.SendPictures());

            // Posts the package with the user id and the idDeliveries of the first info entry.
            await VELLENO.PreparePackagePost(VELLENO.IdUser, VELLENO.infoDeliv.info[0].idDeliveries, "sendResults", VELLENO.package);

            cliente.contieneSalvati = false;
            ddtpage_viewModel.IsBusy = false;
            ddtpage_viewModel.Page_Opacity = 1;
            ddtpage_viewModel.Page_IsEnabled = true;

            // Pops back to the list only when a view-level outcome covered the delivery or the
            // delivery is marked esitato, and only while the DDT page is current.
            if (esitatutte || viewModel.cliente.esitato)
            {

                if (VELLENO.curPage == VELLENO.Page.DDT)
                {
                    await Navigation.PopAsync();
                }

            }
        }
    }
}
