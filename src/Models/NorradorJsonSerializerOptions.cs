/*
 * Wraps the MVC JSON options of whichever serializer is in use, Newtonsoft.Json or
 * System.Text.Json, together with a SerializerType tag. Each constructor stores one options
 * object. Each property returns its options only when the tag names that serializer, and otherwise
 * throws MemberAccessException that points to the other property.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Norrador.Core.Hosting.Constants;

namespace Norrador.Core.Hosting.Models;

public sealed class NorradorJsonSerializerOptions
{
    private readonly MvcNewtonsoftJsonOptions _newtonsoftJsonSerializerOptions;
    private readonly JsonOptions _systemTextJsonSerializerOptions;

    /// <summary>
    /// The getters check only this tag, so callers must pass the tag that matches the options
    /// object given to the constructor.
    /// </summary>
    private readonly SerializerType _serializerType;

    public NorradorJsonSerializerOptions(SerializerType serializerType, MvcNewtonsoftJsonOptions options)
    {
        _serializerType = serializerType;
        _newtonsoftJsonSerializerOptions = options;
    }

    public NorradorJsonSerializerOptions(SerializerType serializerType, JsonOptions options)
    {
        _serializerType = serializerType;
        _systemTextJsonSerializerOptions = options;
    }

    public MvcNewtonsoftJsonOptions NewtonsoftJsonSerializerOptions
    {
        get
        {
            if (_serializerType == SerializerType.NewtonsoftJson)
                return _newtonsoftJsonSerializerOptions;

            throw new MemberAccessException("Необходимо использовать поле SystemTextJsonSerializerOptions, т.к. в качестве сериализатора был выбран System.Text.Json.");
        }
    }

    public JsonOptions SystemTextJsonSerializerOptions
    {
        get
        {
            if (_serializerType == SerializerType.SystemTextJson)
                return _systemTextJsonSerializerOptions;

            throw new MemberAccessException("Необходимо использовать поле NewtonsoftJsonSerializerOptions, т.к. в качестве сериализатора был выбран Newtonsoft.Json.");
        }
    }
}
