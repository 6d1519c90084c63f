/*
 * Computes, once per process, an application data directory under local application data and a log
 * directory beneath it.
 */
using Common.Utils;
using EmbeddedStrings;
using System;
using System.IO;

namespace FenvoVo;

public static class CommonPaths
{
	private static readonly string AppDataDirInternal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.LoadString0(), StringTable.LoadString1());
	/// <summary>
	/// AppDataDirInternal must stay declared above this field, because static initializers run in
	/// textual order.
	/// </summary>
	private static readonly string LogDirInternal = Path.Combine(AppDataDir, StringTable.LoadString2());
	public static string AppDataDir => AppDataDirInternal;
	public static string LogDir => LogDirInternal;
}
