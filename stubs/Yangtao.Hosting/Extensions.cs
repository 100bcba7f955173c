// Stand-in for the outside Yangtao.Hosting packages (not served): string, sequence and time helpers.
using System.Diagnostics.CodeAnalysis;

namespace Yangtao.Hosting.Extensions;

/// <summary>
/// Null-or-empty checks and Unix time conversions.
/// </summary>
public static class HostingExtensions
{
    public static bool IsNullOrEmpty([NotNullWhen(false)] this string? value) => string.IsNullOrEmpty(value);

    public static bool NotNullAndEmpty([NotNullWhen(true)] this string? value) => !string.IsNullOrEmpty(value);

    public static bool IsNullOrEmpty<T>([NotNullWhen(false)] this IEnumerable<T>? source) => source == null || !source.Any();

    public static bool NotNullAndEmpty<T>([NotNullWhen(true)] this IEnumerable<T>? source) => !source.IsNullOrEmpty();

    /// <summary>
    /// Converts by the value's Kind: Utc as it is, Local and Unspecified from local time.
    /// </summary>
    public static long ToUnixTimeSeconds(this DateTime dateTime) => new DateTimeOffset(dateTime).ToUnixTimeSeconds();

    /// <summary>
    /// Converts by the value's Kind, as ToUnixTimeSeconds does.
    /// </summary>
    public static long ToUnixTimeMilliseconds(this DateTime dateTime) => new DateTimeOffset(dateTime).ToUnixTimeMilliseconds();
}
