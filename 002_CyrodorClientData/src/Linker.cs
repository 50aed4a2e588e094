/*
 * Keeps DateOnly and SqliteConnection referenced with all members preserved, so trimming cannot
 * strip what the Sqlite data access needs.
 */
using Microsoft.Data.Sqlite;

using System.Diagnostics.CodeAnalysis;

namespace Cyrodor.Client.Data;
public static class Linker
{
    [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
    private static Type _keepDateOnly = typeof(DateOnly);

    [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
    private static Type _keepSqliteConnection = typeof(SqliteConnection);
}
