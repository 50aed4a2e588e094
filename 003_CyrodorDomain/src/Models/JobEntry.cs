/*
 * Holds one recorded job as a record and converts it into the JobEntryOld shape. Most properties
 * can only be set in an object initializer, while the end coordinates, Service, Customer,
 * ShouldHaveMaterial and InitialStartTime stay writable afterwards. Conversion only reads from the
 * source entry and returns a new JobEntryOld.
 */
using System;
using Cyrodor.Domain.Enums;

namespace Cyrodor.Domain.Models
{
    /// <summary>
    /// Being a record, two entries with equal property values compare equal, and a with expression
    /// can copy an entry while changing init-only values.
    /// </summary>
    public record JobEntry
    {
        public int Id { get; init; }
        public string UniqueId { get; init; }
        public int WorkOrderId { get; init; }
        public int EmployeeId { get; init; }
        /// <summary>
        /// Not nullable, so an entry built without it holds DateTime.MinValue rather than null.
        /// </summary>
        public DateTime StartTime { get; init; }
        public DateTime? EndTime { get; init; }
        public string PhoneNumber { get; init; }
        public string MAC { get; init; }
        public string OSVersion { get; init; }
        public string AppVersion { get; init; }
        public double? StartLatitude { get; init; }
        /// <summary>
        /// Unlike the start coordinates, the end latitude and longitude have setters, so they can
        /// be filled in on an existing instance.
        /// </summary>
        public double? EndLatitude { get; set; }
        public double? StartLongitude { get; init; }
        public double? EndLongitude { get; set; }
        public DateTime? CreateDate { get; init; }
        public bool? IsComplete { get; init; }
        public DateTime? ExportDate { get; init; }
        public string Comment { get; init; }
        public bool? IsCustomer { get; init; }
        public JobType Type { get; init; }
        public long? LoggedInUserId { get; init; }
        public string TruckNumber { get; init; }
        public string Service { get; set; }
        public string Customer { get; set; }
        /// <summary>
        /// A plain bool, so it is false unless set, while IsComplete and IsCustomer can also be
        /// null.
        /// </summary>
        public bool ShouldHaveMaterial { get; set; }
        public DateTime? InitialStartTime { get; set; }

        /// <summary>
        /// Copies every field except InitialStartTime into the older format. Plow becomes PlowOnly
        /// and Salt becomes PlowAndSalt. Any JobType value without a case here throws ArgumentOutOfRangeException, so a new job kind
        /// needs its own mapping before it can be converted.
        /// </summary>
        public static JobEntryOld ToJobEntryOld(JobEntry entry)
        {
            // A null entry fails with NullReferenceException on the first property read. Strings
            // are copied by reference into the new object.
            return new JobEntryOld
            {
                Id = entry.Id,
                UniqueId = entry.UniqueId,
                WorkOrderId = entry.WorkOrderId,
                EmployeeId = entry.EmployeeId,
                StartTime = entry.StartTime,
                EndTime = entry.EndTime,
                PhoneNumber = entry.PhoneNumber,
                MAC = entry.MAC,
                OSVersion = entry.OSVersion,
                AppVersion = entry.AppVersion,
                StartLatitude = entry.StartLatitude,
                EndLatitude = entry.EndLatitude,
                StartLongitude = entry.StartLongitude,
                EndLongitude = entry.EndLongitude,
                CreateDate = entry.CreateDate,
                IsComplete = entry.IsComplete,
                ExportDate = entry.ExportDate,
                Comment = entry.Comment,
                IsCustomer = entry.IsCustomer,
                Type = entry.Type switch
                {
                    JobType.Plow => JobTypeOld.PlowOnly,
                    JobType.Handwork => JobTypeOld.Handwork,
                    JobType.Maintenance => JobTypeOld.Maintenance,
                    JobType.ShopSaltLoader => JobTypeOld.ShopSaltLoader,
                    JobType.Salt => JobTypeOld.PlowAndSalt,
                    JobType.None => JobTypeOld.None,
                    _ => throw new ArgumentOutOfRangeException()
                },

                LoggedInUserId = entry.LoggedInUserId,
                TruckNumber = entry.TruckNumber,
                Service = entry.Service,
                Customer = entry.Customer,
                ShouldHaveMaterial = entry.ShouldHaveMaterial
            };
        }
    }
}
