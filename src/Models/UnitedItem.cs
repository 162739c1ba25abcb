/*
 * Pairs two values of any types in settable First and Second properties.
 */
using System;

namespace Norrador.Core.Hosting.Models;

[Obsolete("Используйте кортежи вместо данного класса")]
public class UnitedItem<TFirst, TSecond>
{
    public TFirst First { get; set; }
    public TSecond Second { get; set; }
}
