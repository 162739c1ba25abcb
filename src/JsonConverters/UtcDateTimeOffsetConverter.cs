/*
 * DateTimeOffset converter that reads the JSON value as a DateTime and converts it to UTC, so the
 * result carries a zero offset. Writing also emits the UTC instant.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using JetBrains.Annotations;

namespace Norrador.Core.Hosting.JsonConverters;

[PublicAPI]
public sealed class UtcDateTimeOffsetConverter : JsonConverter<DateTimeOffset>
{
    public override DateTimeOffset Read(ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // Any offset in the input is not kept; only the instant survives.
        return reader.GetDateTime().ToUniversalTime();
    }

    public override void Write(Utf8JsonWriter writer, DateTimeOffset value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToUniversalTime());
    }
}
