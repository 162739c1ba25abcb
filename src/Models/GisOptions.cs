/*
 * Settings object for the GIS section: the system's code, its identity server, gateway and UI
 * addresses, and any named extra addresses.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Norrador.Core.Hosting.Models;

[PublicAPI]
public class GisOptions
{
    public string Code { get; set; }
    public Uri IdentityServerAddress { get; set; }
    public Uri ApiGatewayAddress { get; set; }
    public Uri UiAddress { get; set; }
    public Uri AdminUiAddress { get; set; }
    public Dictionary<string, Uri> AdditionalAddresses { get; set; }

    /// <summary>
    /// Checks on every call and throws ArgumentOutOfRangeException when Code is not a known
    /// GisCode.
    /// </summary>
    public GisCode GetCode()
    {
        return GisCode.Create(Code);
    }
}
