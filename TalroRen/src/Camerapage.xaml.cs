/*
 * Shows one photo and lets the user take, retake or delete it. With a view model, the page wires
 * the new and delete buttons and either opens the camera or loads the file already named in
 * viewModel.foto. Without one, it only displays the file at the given path. takePicture and
 * dropLastPhoto share viewModel.foto, a file name relative to VELLENO.Folder, and
 * StackLayout_foto_IsVisible, and both pop the page when they finish.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Newtonsoft.Json;

using System.Runtime.CompilerServices;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms.Xaml;

namespace TalroRen {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Camerapage : ContentPage {

        /// <summary>
        /// Shared with the calling page, which reads foto and StackLayout_foto_IsVisible after this
        /// page is popped.
        /// </summary>
        public Esitaview_viewModel viewModel;

        private double startScale;
        private double currentScale;
        private double xOffset;
        private double yOffset;

        /// <summary>
        /// A null model means view-only mode, where path must point to an existing image.
        /// </summary>
        public Camerapage(Esitaview_viewModel model = null, string path = null) {
            InitializeComponent();

            // OnAppearing sets this again, so it is reset each time the page becomes visible and
            // not only when it is built.
            VELLENO.curPage = VELLENO.Page.NULL;

            back_stacklayout.GestureRecognizers.Add( new TapGestureRecognizer() {
                Command = new Command(() => {
                    // Dropping the opacity and fading back over 250 ms gives tap feedback; the
                    // fade is not awaited, so the pop starts at once.
                    back_stacklayout.Opacity = 0.4;
                    back_stacklayout.FadeTo(1, 250);
                    Navigation.PopAsync();
                }),
                NumberOfTapsRequired = 1
            });

            if (model != null) {
                viewModel = model;

                nuova_stacklayout.GestureRecognizers.Add( new TapGestureRecognizer() {
                    Command = new Command(() => {
                        nuova_stacklayout.Opacity = 0.4;
                        nuova_stacklayout.FadeTo(1, 250);
                        // With confirmed set, the old file is deleted without asking and foto
                        // stays set until takePicture overwrites or clears it.
                        dropLastPhoto(confirmed: true);
                        takePicture();
                    }),
                    NumberOfTapsRequired = 1
                });

                cancella_stacklayout.GestureRecognizers.Add( new TapGestureRecognizer() {
                    Command = new Command(() => {
                        cancella_stacklayout.Opacity = 0.4;
                        cancella_stacklayout.FadeTo(1, 250);
                        // Unconfirmed deletion asks the user first and only changes state on "Sì".
                        dropLastPhoto(confirmed: false);
                    }),
                    NumberOfTapsRequired = 1
                });

                // With no stored photo the camera opens immediately. Otherwise the saved file
                // under VELLENO.Folder is shown.
                if (viewModel.foto == null) { takePicture(); } else { getPicture(System.IO.Path.Combine(VELLENO.Folder, viewModel.foto)); }
            } else {
                // View-only mode has no photo to replace or delete, so both buttons are hidden.
                nuova.IsVisible = false;
                cancella.IsVisible = false;
                getPicture(path);
            }
        }

        protected override void OnAppearing() {
            VELLENO.curPage = VELLENO.Page.NULL;

            base.OnAppearing();
        }

        private async void takePicture() {

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported) {
                // A retake has already deleted the old photo, so it is no longer recorded.
                viewModel.StackLayout_foto_IsVisible = false;
                viewModel.foto = null;
                await DisplayAlert("Errore", "Impossibile avviare la fotocamera", "OK");
                return;
            }

            // The name joins the open document ids with dots, then date and time. For example,
            // with idDDT null and open documents 12 and 15, it becomes "12.15_" followed by
            // yyyyMMdd, "_" and HHmmss. If no document qualifies, the name starts with "_".
            string name = "";
            if (viewModel.idDDT != null) {
                name += viewModel.idDDT;
            } else {
                foreach (DDT d in viewModel.cliente.document) {
                    // Only documents that are neither esitato nor salvato add their id.
                    if ((!d.esitato) && (!d.salvato)) {
                        if (name == "") {
                            name += d.id;
                        } else {
                            name = name + "." + d.id;
                        }
                    }
                }
            }
            DateTime dt = DateTime.Now;
            string time = dt.ToString("HHmmss");
            string date = dt.ToString("yyyyMMdd");
            name = name + "_" + date + "_" + time;
            // Set before the capture and reset to false on cancel or error.
            viewModel.StackLayout_foto_IsVisible = true;

            try {
                // The photo is not saved to the album, is compressed at quality 70, has its
                // longest side capped at 1000 pixels and uses the rear camera.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions() {
                    Name = name,
                    Directory = "Test",
                    SaveToAlbum = false,
                    CompressionQuality = 70,
                    CustomPhotoSize = 50,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 1000,
                    DefaultCamera = CameraDevice.Rear
                });

                // A null file means the user left the camera without a photo.
                if (file == null) {
                    viewModel.StackLayout_foto_IsVisible = false;
                    viewModel.foto = null;
                    await Navigation.PopAsync();
                } else {
                    // Only the file name is kept; VELLENO.Folder is joined back on when the photo
                    // is loaded or deleted.
                    viewModel.foto =  DependencyService.Get<IMethods>().GetNameFromPath(file.Path);
                    // The media file is disposed once its stream has been handed to the image.
                    mainPic.Source = ImageSource.FromStream(() => {
                        var stream = file.GetStream();
                        file.Dispose();
                        return stream;
                    });
                    await Navigation.PopAsync();
                }
            } catch (Exception) {
                viewModel.StackLayout_foto_IsVisible = false;
                viewModel.foto = null;
                await Navigation.PopAsync();
            }
        }

        private async void dropLastPhoto(bool confirmed = false) {
            if (confirmed) {
                DependencyService.Get<IMethods>().DeleteFile(System.IO.Path.Combine(VELLENO.Folder, viewModel.foto));
            } else {
                if (await DisplayAlert("Elimina", "Sei sicuro di voler eliminare questa foto?", "Sì", "No")) {
                    DependencyService.Get<IMethods>().DeleteFile(System.IO.Path.Combine(VELLENO.Folder, viewModel.foto));
                    viewModel.foto = null;
                    viewModel.StackLayout_foto_IsVisible = false;
                    mainPic.Source = null;
                    await Navigation.PopAsync();
                }
            }

        }

        /// <summary>
        /// Each time the image requests a stream, a new MemoryStream is built from a copy of the
        /// returned data.
        /// </summary>
        private void getPicture(string path) {
            var octet = DependencyService.Get<IMethods>().GetStream(path);
            mainPic.Source = ImageSource.FromStream( () => new System.IO.MemoryStream(octet.ToArray()) );
        }
    }
}
