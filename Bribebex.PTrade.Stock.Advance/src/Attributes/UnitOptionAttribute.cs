/*
 * Property-level attribute that pairs a UnitOption value with a string; the constructor sets both,
 * and either can be reassigned afterward.
 */
using System;
using Bribebex.PTrade.Stock.Advance.Models.Enums;

namespace Bribebex.PTrade.Stock.Advance.Attributes;

/// <summary>
/// Only properties can carry it, and at most once each, since AllowMultiple keeps its default of
/// false.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class UnitOptionAttribute : Attribute
{
	public UnitOptionAttribute(UnitOption unit, string unitPropertyName)
	{
		Unit = unit;
		UnitPropertyName = unitPropertyName;
	}

	public UnitOption Unit
	{
		get;
		set;
	}

	public string UnitPropertyName
	{
		get;
		set;
	}
}
