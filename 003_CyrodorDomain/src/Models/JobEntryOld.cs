/*
 * Holds a job entry whose Type uses the JobTypeOld enum, and turns it into a JobEntry through the
 * static ToJobEntry. That method copies all 25 properties across by name, and Type is the only
 * value it changes. The record only holds data. Its members are init-only, except for the end
 * coordinates, Service, Customer and ShouldHaveMaterial, which can still be assigned after
 * creation.
 */
using System;
using Cyrodor.Domain.Enums;

namespace Cyrodor.Domain.Models
{
    public record JobEntryOld
        {
            public int Id { get; init; }

            public string UniqueId { get; init; }

            public int WorkOrderId { get; init; }

            public int EmployeeId { get; init; }

            public DateTime StartTime { get; init; }

            /// <summary>
            /// Nullable, unlike StartTime, so an entry can exist with no end time, and ToJobEntry
            /// carries that null across as it is.
            /// </summary>
            public DateTime? EndTime { get; init; }

            public string PhoneNumber { get; init; }

            public string MAC { get; init; }

            public string OSVersion { get; init; }

            public string AppVersion { get; init; }

            public double? StartLatitude { get; init; }

            /// <summary>
            /// Along with EndLongitude, Service, Customer and ShouldHaveMaterial, this can be
            /// reassigned after the record is built. Record value equality and the hash code still
            /// include it, so changing it makes the entry compare unequal to a copy taken before
            /// the change.
            /// </summary>
            public double? EndLatitude { get; set; }

            public double? StartLongitude { get; init; }

            public double? EndLongitude { get; set; }

            public DateTime? CreateDate { get; init; }

            /// <summary>
            /// Nullable bool, so null is a third state that differs from false and is copied across
            /// unchanged.
            /// </summary>
            public bool? IsComplete { get; init; }

            public DateTime? ExportDate { get; init; }

            public string Comment { get; init; }
        
            public bool? IsCustomer { get; init; }

            public JobTypeOld Type { get; init; }
            
            public long? LoggedInUserId { get; init; }

            public string TruckNumber { get; init; }

            public string Service { get; set; }

            public string Customer { get; set; }
        
            /// <summary>
            /// Not nullable, so it reads false when no initializer sets it.
            /// </summary>
            public bool ShouldHaveMaterial { get; set; }

            /// <summary>
            /// Copies every field unchanged except Type. PlowAndSalt becomes JobType.Salt and
            /// PlowOnly becomes JobType.Plow. A JobTypeOld value with no
            /// case here, such as a cast integer or a newly added member, throws
            /// ArgumentOutOfRangeException. A null oldEntry throws NullReferenceException.
            /// </summary>
            public static JobEntry ToJobEntry(JobEntryOld oldEntry)
            {
                // If the Type switch throws, no JobEntry is built or returned. The string members
                // are shared by reference with oldEntry, but strings are immutable, so neither
                // entry can change them in the other.
                return new JobEntry
                {
                    Id = oldEntry.Id,
                    UniqueId = oldEntry.UniqueId,
                    WorkOrderId = oldEntry.WorkOrderId,
                    EmployeeId = oldEntry.EmployeeId,
                    StartTime = oldEntry.StartTime,
                    EndTime = oldEntry.EndTime,
                    PhoneNumber = oldEntry.PhoneNumber,
                    MAC = oldEntry.MAC,
                    OSVersion = oldEntry.OSVersion,
                    AppVersion = oldEntry.AppVersion,
                    StartLatitude = oldEntry.StartLatitude,
                    EndLatitude = oldEntry.EndLatitude,
                    StartLongitude = oldEntry.StartLongitude,
                    EndLongitude = oldEntry.EndLongitude,
                    CreateDate = oldEntry.CreateDate,
                    IsComplete = oldEntry.IsComplete,
                    ExportDate = oldEntry.ExportDate,
                    Comment = oldEntry.Comment,
                    IsCustomer = oldEntry.IsCustomer,
                    Type = oldEntry.Type switch {
                        JobTypeOld.PlowAndSalt => JobType.Salt,
                        JobTypeOld.Handwork => JobType.Handwork,
                        JobTypeOld.Maintenance => JobType.Maintenance,
                        JobTypeOld.ShopSaltLoader => JobType.ShopSaltLoader,
                        JobTypeOld.PlowOnly => JobType.Plow,
                        JobTypeOld.None => JobType.None,
                        _ => throw new ArgumentOutOfRangeException()
                    },
                    LoggedInUserId = oldEntry.LoggedInUserId,
                    TruckNumber = oldEntry.TruckNumber,
                    Service = oldEntry.Service,
                    Customer = oldEntry.Customer,
                    ShouldHaveMaterial = oldEntry.ShouldHaveMaterial
                };
            }
        }
}
