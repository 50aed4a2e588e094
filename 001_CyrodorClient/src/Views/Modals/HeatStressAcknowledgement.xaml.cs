/*
 * Walks a list of employees one at a time on a modal page, collecting a front-camera photo and a
 * drawn signature from each and turning them into heat stress acknowledgement items. The view
 * model holds the shared state: the collected acknowledgements, the current index, and the current
 * photo and signature bytes. Camera captures and signature strokes are resized to JPEG and stored
 * as bytes on the view model, which each Next click turns into an item. After the last employee,
 * everything is submitted, the completion callback runs and the modal closes.
 */
using Microsoft.Extensions.Configuration;
using Cyrodor.Client.Converters;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Services;
using Cyrodor.Client.Views.Modals;
using Cyrodor.Domain.Enums;
using Cyrodor.Domain.Models;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Graphics;
using Cyrodor.Client.ViewModels;
using Android.Provider;
using Android.App;

namespace Cyrodor.Client.Views.Modals;

public partial class HeatStressAcknowledgement : ContentPage
{
    private readonly PageFactory _pageFactory;
    private readonly ICameraProvider _cameraProvider;
    /// <summary>
    /// Runs after the final submission and before the modal is popped. It stays null, and nothing
    /// runs, unless SetOnAcknowledgementCompleted was called first.
    /// </summary>
    private Action _onAcknowledgementCompleted;

    /// <summary>
    /// Yields null if BindingContext is not this view model type, so the constructor assigns it
    /// before any use.
    /// </summary>
    public HeatStressAcknowledgementViewModel ViewModel => BindingContext as HeatStressAcknowledgementViewModel;

    public HeatStressAcknowledgement(
        PageFactory pageFactory,
        ViewModelFactory viewModelFactory,
        HeatStressAcknowledgementData options,
        ICameraProvider cameraProvider)
    {
        InitializeComponent();

        _pageFactory = pageFactory;

        // This must come before the next two lines, because ViewModel reads BindingContext.
        BindingContext = viewModelFactory.Get<HeatStressAcknowledgementViewModel>();

        ViewModel.EmployeesRequiringAcknowledgement = options.EmployeesRequiringAcknowledgement;
        ViewModel.AcknowledgementOverrideDate = options.AcknowledgementOverrideDate;

        _cameraProvider = cameraProvider;
    }

    protected override async void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        await _cameraProvider.RefreshAvailableCameras(CancellationToken.None);

        // Picks the first front-facing camera, or null when the list is null or holds no front
        // camera.
        Camera.SelectedCamera = _cameraProvider.AvailableCameras?.FirstOrDefault(i => i.Position == CommunityToolkit.Maui.Core.Primitives.CameraPosition.Front);
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);

        // Pushing the full acknowledgement modal on top also raises this event, so the camera is
        // kept connected for the return to this page.
        if (Navigation.ModalStack.OfType<FullAcknowledgementModal>().Any())
        {
            return;
        }

        // Leaving for any other destination detaches the capture handler and disconnects the
        // camera's platform handler.
        Camera.MediaCaptured -= PictureCaptured;
        Camera.Handler?.DisconnectHandler();
    }

    private void OnPreviousClicked(object sender, EventArgs e)
    {
        // Each Next adds one entry, so the last entry belongs to the worker being returned to. For
        // example, at index 2 with two entries, this leaves one entry and index 1.
        ViewModel.Acknowledgements.RemoveAt(ViewModel.Acknowledgements.Count - 1);
        ViewModel.CurrentItemIndex -= 1;
        // The worker gone back to takes a new photo and signs again, not with the next worker's.
        ViewModel.CurrentPhotoData = null;
        ViewModel.CurrentSignatureData = null;
        SignaturePad.ClearCommand.Execute(this);
    }

    private async void OnNextClicked(object sender, EventArgs e)
    {
        var phoneNumber = string.Empty;
        // On tablets the identifier becomes the device model plus " Tablet", followed by the
        // Android secure ID; other devices use the view model's phone number.
        if (DeviceInfo.Current.Idiom == DeviceIdiom.Tablet)
        {
            phoneNumber = DeviceInfo.Current.Model + " Tablet";
        }

        HeatStressAcknowledgementItem acknowledgment = new HeatStressAcknowledgementItem()
        {
            PhoneNumber = !string.IsNullOrEmpty(phoneNumber)
                ? $"{phoneNumber} - ID: {Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId)}"
                : ViewModel.PhoneNumber,
            EmployeeId = ViewModel.CurrentEmployee.Id,
            AcknowledgementDateTime = ViewModel.AcknowledgementOverrideDate ?? DateTime.Now,
            SignatureData = ViewModel.CurrentSignatureData,
            PhotoData = ViewModel.CurrentPhotoData,
            Status = HeatStressStatus.Complete
        };

        // Clearing the photo, the signature and the pad gives the next worker a blank start.
        ViewModel.Acknowledgements.Add(acknowledgment);
        ViewModel.CurrentPhotoData = null;
        ViewModel.CurrentSignatureData = null;

        SignaturePad.ClearCommand.Execute(this);

        // The last worker submits instead of advancing, so the index is never moved past the end.
        if (ViewModel.IsLastAcknowledgement)
        {
            ViewModel.IsBusy = true;
            ViewModel.BusyMessage = "Submitting Acknowledgements...";
            await ViewModel.SubmitAcknowledgements();

            ViewModel.IsBusy = false;

            _onAcknowledgementCompleted?.Invoke();

            await Navigation.PopModalAsync();

            return;
        }

        ViewModel.CurrentItemIndex += 1;
    }

    private async void RadSignaturePad_StrokeCompleted(object sender, EventArgs e)
    {
        // The pad image is fitted to 800x400 JPEG bytes; the stream is disposed when the method
        // ends.
        await using var stream = new System.IO.MemoryStream();

        await SignaturePad.SaveImageAsync(stream);
        var resized = await ResizeImageAsync(stream, 800, 400);

        ViewModel.CurrentSignatureData = await ConvertStreamToByteArrayAsync(resized);
    }

    private void PictureCaptured(object sender, MediaCapturedEventArgs e)
    {
        try
        {
            // Capture events may arrive off the UI thread, and setting the image source has to run
            // on the dispatcher.
            if (Dispatcher.IsDispatchRequired)
            {
                Dispatcher.Dispatch(() => SetPhotoSource(e.Media));

                return;
            }

            SetPhotoSource(e.Media);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }

    private async void TakePhoto(object sender, EventArgs e)
    {
        try
        {
            await Camera.CaptureImage(CancellationToken.None);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }

    private async void SetPhotoSource(Stream mediaStream)
    {
        var resized = await ResizeImageAsync(mediaStream, 800, 800);
        var resizedBytes = await ConvertStreamToByteArrayAsync(resized);
        // The factory builds a new stream on each call, so the image can be loaded more than once
        // from the same bytes.
        EmployeePhoto.Source = ImageSource.FromStream(() => new MemoryStream(resizedBytes));

        ViewModel.CurrentPhotoData = resizedBytes;
    }

    private async Task<Stream> ResizeImageAsync(Stream inputStream, int maxWidth, int maxHeight)
    {
        // The stream is rewound because the writer may leave it positioned at the end.
        inputStream.Position = 0;

        using var originalImage = PlatformImage.FromStream(inputStream);
        // The image is scaled to fit within maxWidth by maxHeight.
        using var resizedImage = originalImage.Resize(maxWidth, maxHeight);

        var outputStream = new MemoryStream();
        await resizedImage.SaveAsync(outputStream, ImageFormat.Jpeg, 0.8f);
        // The stream is rewound so the caller reads the JPEG from its start; the caller owns this
        // stream.
        outputStream.Position = 0;

        return outputStream;
    }

    private static async Task<byte[]> ConvertStreamToByteArrayAsync(Stream inputStream)
    {
        using var memoryStream = new MemoryStream();
        // Copying starts at the stream's current position, which ResizeImageAsync has already set
        // to zero.
        await inputStream.CopyToAsync(memoryStream);

        return memoryStream.ToArray();
    }

    private async void ShowFullAcknowledgementModal(object sender, TappedEventArgs e)
    {
        await Navigation.PushModalAsync(_pageFactory.Get<FullAcknowledgementModal>());
    }

    public void SetOnAcknowledgementCompleted(Action onAcknowledgementCompleted)
    {
        // A later call replaces the earlier callback.
        _onAcknowledgementCompleted = onAcknowledgementCompleted;
    }
}
