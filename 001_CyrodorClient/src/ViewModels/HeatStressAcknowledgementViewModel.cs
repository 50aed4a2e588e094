/*
 * A view model for a step-by-step heat stress acknowledgement flow. It walks a list of employees
 * one at a time through an index. From the current employee and the captured photo and signature
 * bytes it derives labels and button states, and it raises change notifications for each dependent
 * property whenever a source value changes. The heat index message is queried from the database
 * each time it is read. SubmitAcknowledgements stamps the matching crew members with the current
 * time and saves them together with the collected items; if that save fails, it saves the items
 * alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Maui.ApplicationModel;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.ViewModels;

public class HeatStressAcknowledgementViewModel : INotifyPropertyChanged
{
    #region Private Fields
    /// <summary>
    /// Each factory call below creates a new context, which is disposed when the calling method
    /// ends.
    /// </summary>
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    private readonly ITelemetryData _telemetryData;
    #endregion

    public HeatStressAcknowledgementViewModel(IDbContextFactory<CyrodorReadContext> readContext, IDbContextFactory<CyrodorWriteContext> writeContext, ITelemetryData telemetryData)
    {
        _readContext = readContext;
        _writeContext = writeContext;   
        _telemetryData = telemetryData;
    }
   
    #region Public Properties

    public event PropertyChangedEventHandler PropertyChanged;


    /// <summary>
    /// Equals on byte arrays compares references, so assigning a new array with identical bytes
    /// still raises every notification listed here.
    /// </summary>
    public byte[]? CurrentSignatureData {
        get => field;
        set {
            if (Equals(field, value)) {
                return;
            }

            field = value;
            OnPropertyChanged(nameof(HasSignature));
            OnPropertyChanged(nameof(HasPhotoAndSignature));
            OnPropertyChanged(nameof(IsPreviousButtonVisible));
            OnPropertyChanged(nameof(CurrentSignatureData));
        }
    }


    public byte[]? CurrentPhotoData {
        get => field;
        set {
            if (Equals(field, value)) {
                return;
            }

            field = value;
            OnPropertyChanged(nameof(HasPhoto));
            OnPropertyChanged(nameof(HasPhotoAndSignature));
            OnPropertyChanged(nameof(IsPreviousButtonVisible));
            OnPropertyChanged(nameof(CurrentPhotoData));
        }
    }

    /// <summary>
    /// Index 0 is the first employee, so going back is disabled there.
    /// </summary>
    public bool IsPreviousButtonEnabled {
        get => CurrentItemIndex > 0;
    }

    public string NextButtonText {
        get => IsLastAcknowledgement ? "Submit" : "Next";
    }

    /// <summary>
    /// Both null and a zero-length array count as no photo.
    /// </summary>
    public bool HasPhoto {
        get => CurrentPhotoData is { Length: > 0 };
    }

    public bool HasSignature{
        get => CurrentSignatureData is {Length: > 0} ; 
    }

    public bool HasPhotoAndSignature {
        get => HasPhoto && HasSignature;
    }

    /// <summary>
    /// For example, at index 2 with a photo and a signature captured this is true; at index 0, or
    /// with either one missing, it is false.
    /// </summary>
    public bool IsPreviousButtonVisible {
        get => HasPhotoAndSignature && IsPreviousButtonEnabled;
    }
    #endregion

    #region Busy Indicator
    public bool IsBusy {
        get => field;
        set {
            if (field == value) {
                return;
            }

            field = value;
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    public string BusyMessage {
        get => field;

        set {
            if (string.Equals(field, value, StringComparison.Ordinal)) {
                return;
            }

            field = value;
            OnPropertyChanged(nameof(BusyMessage));
        }
    }
    #endregion

    #region Display Messages and Dates
    /// <summary>
    /// Nothing raises a change notification for this property, so the UI sees a new value only when
    /// it reads the property again.
    /// </summary>
    public string HeatIndexMessage {
        get => GetHeatIndexMessage();
    }

    public DateTime? AcknowledgementOverrideDate {
        get => field;
        set {
            if (Equals(field, value)) {
                return;
            }

            field = value;
            OnPropertyChanged(nameof(AcknowledgementOverrideDate));
        }
    }
    #endregion
        
    /// <summary>
    /// Falls back to an empty string when the telephony service or its line number is null.
    /// </summary>
    public string PhoneNumber => ((Android.Telephony.TelephonyManager?)Platform.AppContext.GetSystemService(Android.Content.Context.TelephonyService))?.Line1Number ?? "";
  
    public async Task SubmitAcknowledgements()
    {
        await using var readContext = await this._readContext.CreateDbContextAsync();
        await using var writeContext = await this._writeContext.CreateDbContextAsync();
        try {
            // Employee ids that have no matching row in CrewMembers are skipped without error.
            var empIds = this.Acknowledgements.Select(i => i.EmployeeId).ToList();
            var employees = await readContext.CrewMembers.Where(i => empIds.Contains(i.Id)).ToListAsync();
           
            var updatedEmployees = new List<ClientEmployee>();
            employees.ForEach((emp) => {
                // The with expression builds a copy whose timestamp is local time, and UpdateRange
                // then marks every property of that copy as modified.
                updatedEmployees.Add(emp with {
                  LastHeatStressAcknowledgement = DateTime.Now  
                });
            });


            // This flag is set before any save is attempted.
            this._telemetryData.HasLocalHeatStressAck = "true";
            writeContext.UpdateRange(updatedEmployees);
            await writeContext.AddRangeAsync(Acknowledgements);
            await writeContext.SaveChangesAsync();
      
        } catch (Exception e) {
            // The acknowledgements alone are saved again, without the employee changes that failed
            writeContext.ChangeTracker.Clear();
            writeContext.AddRange(Acknowledgements);
            await writeContext.SaveChangesAsync();
        }
        
   
    }

    #region Private Methods - Heat Checks
    /// <summary>
    /// The row with the highest Id is taken as the latest; a value of 98.456 formats as "98.46",
    /// and no row gives the fallback text.
    /// </summary>
    private string GetHeatIndexMessage() {
        using var readContext = this._readContext.CreateDbContext();
        var index = readContext
            .HeatIndexData
            .OrderByDescending(i => i.Id)
            .FirstOrDefaultAsync().Result;
        var heatIndexValue = index?.HeatIndexValue;

        return index != null ? $"The heat index for today is {heatIndexValue?.ToString("#.##")}°F. " : $"We were unable to retrieve the weather data for today, so we are requiring a heat stress acknowledgement to be safe. ";
    }

    /// <summary>
    /// Replacing the list does not reset CurrentItemIndex, so the index must still be less than the
    /// new list's count, or CurrentEmployee throws.
    /// </summary>
    public List<ClientEmployee> EmployeesRequiringAcknowledgement {
        get => field;
        set {
            // The comparison is by reference, so changing the existing list in place raises no
            // notifications.
            if (Equals(field, value)) { 
                return;
            }
            
            field = value;

            OnPropertyChanged(nameof(CurrentEmployee));
            OnPropertyChanged(nameof(SignatureLabel));
            OnPropertyChanged(nameof(PhotoLabel));
            OnPropertyChanged(nameof(IsLastAcknowledgement));
            OnPropertyChanged(nameof(NextButtonText));
            OnPropertyChanged(nameof(EmployeesRequiringAcknowledgement));
        }
    } = [];

    public List<HeatStressAcknowledgementItem> Acknowledgements {
        get => field;
        set {
            if (Equals(field, value)) {
                return;
            }
            field = value; OnPropertyChanged(nameof(Acknowledgements));

        }
    } = [];

    /// <summary>
    /// Valid values run from 0 to one less than the number of employees requiring acknowledgement.
    /// </summary>
    public int CurrentItemIndex {
        get => field;
        set {
            if (field == value) {
                return;
            }

            field = value; 
            OnPropertyChanged(nameof(CurrentEmployee));
            OnPropertyChanged(nameof(SignatureLabel));
            OnPropertyChanged(nameof(PhotoLabel));
            OnPropertyChanged(nameof(IsLastAcknowledgement));
            OnPropertyChanged(nameof(NextButtonText));
            OnPropertyChanged(nameof(IsPreviousButtonEnabled));
            OnPropertyChanged(nameof(IsPreviousButtonVisible));
            OnPropertyChanged(nameof(CurrentItemIndex));
        }
    } = 0;
    
    public ClientEmployee? CurrentEmployee {
        // An empty list yields null instead of an indexing error.
        get => !EmployeesRequiringAcknowledgement.Any() ? null : EmployeesRequiringAcknowledgement[CurrentItemIndex];
    }

    public string SignatureLabel {
        // With no current employee, the null name concatenates as empty, giving " Please Sign
        // Here".
        get => this.CurrentEmployee?.Name + " Please Sign Here";
    }

    public string PhotoLabel {
        get => this.CurrentEmployee?.Name + " Please Take a Photo";
    }

    public bool IsLastAcknowledgement {
        // Matches by Id; with three employees and index 2 this is true, so NextButtonText shows
        // "Submit".
        get => EmployeesRequiringAcknowledgement.Any() && EmployeesRequiringAcknowledgement.Last()?.Id == CurrentEmployee?.Id;
    }

    #endregion

    #region Property Change Helper
    /// <summary>
    /// CallerMemberName supplies the caller's name only when no argument is passed, and every call
    /// in this class passes an explicit name.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
