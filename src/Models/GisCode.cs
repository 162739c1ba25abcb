/*
 * Value type for a GIS identifier that is limited to a fixed set of codes. Each known system is a
 * static instance built through the private constructor, and AvailableCodes lists all of them.
 * Create is the public way to build a code from text and rejects anything outside that list. An
 * implicit conversion lets a GisCode be used wherever a string code is expected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Norrador.Core.Hosting.Constants;

namespace Norrador.Core.Hosting.Models;

[PublicAPI]
public readonly struct GisCode
{
    /// <summary>
    /// ОРВ
    /// </summary>
    public static readonly GisCode TerritorialScheme = new("TS");

    /// <summary>
    /// ФГУ
    /// </summary>
    public static readonly GisCode ExtendedProducerResponsibility = new("ROP");

    /// <summary>
    /// ФГУ Министерство
    /// </summary>
    public static readonly GisCode MinistryOfNature = new("MinPr");

    /// <summary>
    /// Мобильное приложение
    /// </summary>
    public static readonly GisCode MobileApplications = new("Head");
    
    /// <summary>
    /// ФГУ Федеральный
    /// </summary>
    public static readonly GisCode FederalScheme = new("FS");

    /// <summary>
    /// ЛК заявителя
    /// </summary>
    public static readonly GisCode ApplicantsElectronicCabinet = new("EKZ");

    /// <summary>
    /// ЭкоМониторинг
    /// </summary>
    public static readonly GisCode EcoMonitoring = new("EcoMon");

    /// <summary>
    /// ЛК инвестора
    /// </summary>
    public static readonly GisCode InvestorPersonalCabinet = new("InvestorPersonalCabinet");
    
    /// <summary>
    /// Тесса
    /// </summary>
    public static readonly GisCode Tessa = new("ISOVD");

    /// <summary>
    /// Must list every static instance above, because Create checks input against this list, and a
    /// code missing here cannot be created from text. It comes after those fields so that they are
    /// already set when it is initialised.
    /// </summary>
    public static readonly IReadOnlyList<GisCode> AvailableCodes =
    [
        TerritorialScheme,
        ExtendedProducerResponsibility,
        MinistryOfNature,
        MobileApplications,
        FederalScheme,
        ApplicantsElectronicCabinet,
        EcoMonitoring,
        InvestorPersonalCabinet,
        Tessa
    ];

    /// <summary>
    /// default(GisCode) bypasses the constructor and has a null Code.
    /// </summary>
    public string Code { get; }

    private GisCode(string code)
    {
        Code = code;
    }

    public static GisCode Create(string code)
    {
        // The comparison is ordinal and case-sensitive: "ts" is rejected while "TS" matches. A
        // null code is also rejected.
        if (AvailableCodes.All(gisCode => gisCode.Code != code))
            throw new ArgumentOutOfRangeException(nameof(code), code, "ГИСа с таким кодом не существует");

        return new GisCode(code);
    }
    
    public static implicit operator string(GisCode gisCode) => gisCode.Code;
}
