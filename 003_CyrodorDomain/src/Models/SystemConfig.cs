/*
 * Stores one named configuration value as a string beside a ValueType string; nothing here
 * converts the value.
 */
using System;

namespace Cyrodor.Domain.Models
{
    public record SystemConfig
    {
        public int Id { get; init; }
        public string Name { get; init; }
        public string Value { get; init; }
        public string ValueType { get; init; }

        public SystemConfig()
        {
            Name = string.Empty;
            Value = string.Empty;
            ValueType = string.Empty;
        }
    }
}
