/*
 * Tests drive LocalDataManager through its typed setters and getters, WriteToDisk, Clear, ClearAll
 * and the pause, quit and destroy hooks, and check the files under persistentDataPath/appData
 * directly. Encrypted files are turned back into text with SimpleAES before their content is
 * searched. A phase that calls PlayerLoop.Reset and then builds a new store shows what survives
 * into a fresh component, which can only come from disk.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The local data store: values per file, files and their lookup, clearing, saving.</summary>
public class ComponentsDataTests
{
	static string Folder => Path.Combine(Application.persistentDataPath, "appData");
	/// <summary>
	/// Reads a store file and decrypts it, so a test can search the saved text of an encrypted
	/// file.
	/// </summary>
	static string Saved(string file) => new SimpleAES().DecryptString(File.ReadAllText(Path.Combine(Folder, file)));

	/// <summary>
	/// The object stays inactive while isEncrypted is set, so the setting is already in place when
	/// activation runs the component's Awake and OnEnable.
	/// </summary>
	static LocalDataManager NewStore(bool isEncrypted = true)
	{
		var go = new GameObject("data");
		go.SetActive(false);
		var store = go.AddComponent<LocalDataManager>();
		store.isEncrypted = isEncrypted;
		go.SetActive(true);
		return store;
	}

	[Fact]
	public void ValuesAreSavedEncryptedAndReadBack()
	{
		PlayerLoop.Reset();
		TestSetup.ClearSaves();
		LocalDataManager store = NewStore();
		store.SetBool("on", true, "Options");
		store.SetInt("count", 7, "Options");
		store.SetFloat("volume", 0.25f, "Options");
		store.SetString("name", "Ann");
		// The empty string does not replace "Ann": the read-back below still expects the earlier
		// value.
		store.SetString("name", "");
		store.SetVector2("spot", new Vector2(1.5f, -2f));
		store.SetVector3("place", new Vector3(1f, 2f, 3f));
		store.SetIntArray("scores", new[] { 5, 12, 0 }, 2);
		store.SetIntArray2D("board", new[,] { { 1, 2, 3 }, { 4, 5, 6 } }, 1);
		store.WriteToDisk();
		// The raw file must not show the key in plain text, while the decrypted text must. The
		// file is named "options" in lower case although it was written as "Options", and the
		// lookup file lists it.
		Assert.DoesNotContain("count", File.ReadAllText(Path.Combine(Folder, "options")));
		Assert.Contains("\"count\"", Saved("options"));
		Assert.Contains("\"options\"", File.ReadAllText(Path.Combine(Folder, "lookup")));

		PlayerLoop.Reset();
		store = NewStore();
		// File names are matched without regard to case: "options" and "OPTIONS" both find what
		// was saved under "Options".
		Assert.True(store.GetBool("on", "options"));
		Assert.Equal(7, store.GetInt("count", "OPTIONS"));
		Assert.Equal(0.25f, store.GetFloat("volume", "Options"));
		Assert.Equal("Ann", store.GetString("name"));
		Assert.Equal(new Vector2(1.5f, -2f), store.GetVector2("spot"));
		Assert.Equal(new Vector3(1f, 2f, 3f), store.GetVector3("place"));
		Assert.Equal(new[] { 5, 12, 0 }, store.GetIntArray("scores", ""));
		Assert.Equal(new[,] { { 1, 2, 3 }, { 4, 5, 6 } }, store.GetInt2DArray("board"));
	}

	[Fact]
	public void ClearAndClearAllDeleteFilesOnTheNextWrite()
	{
		PlayerLoop.Reset();
		TestSetup.ClearSaves();
		LocalDataManager store = NewStore(false);
		store.SetString("a", "1", "one");
		store.SetString("b", "2", "two");
		store.WriteToDisk();
		// Clear drops the file from the store at once, but the file stays on disk with its old
		// value until the next WriteToDisk.
		store.Clear("ONE");
		Assert.True(!store.HasFile("one") && File.ReadAllText(Path.Combine(Folder, "one")).Contains("\"1\""));
		store.WriteToDisk();
		Assert.False(File.Exists(Path.Combine(Folder, "one")));

		PlayerLoop.Reset();
		store = NewStore(false);
		Assert.True(!store.HasFile("one") && store.GetString("b", "", "two") == "2");
		store.ClearAll();
		store.WriteToDisk();
		// After ClearAll and a write, only the lookup file is left in the folder.
		Assert.Equal(new[] { "lookup" }, Directory.GetFiles(Folder).Select(Path.GetFileName));
		PlayerLoop.Reset();
		Assert.False(NewStore(false).HasFile("two"));
	}

	[Fact]
	public void SavesOnPauseQuitAndDestroyUnlessTurnedOff()
	{
		PlayerLoop.Reset();
		TestSetup.ClearSaves();
		LocalDataManager store = NewStore();
		store.SetInt("n", 1);
		// Pausing with false writes nothing. Pausing with true writes the values, and with no file
		// name given they go to "base".
		PlayerLoop.Pause(false);
		Assert.False(File.Exists(Path.Combine(Folder, "base")));
		PlayerLoop.Pause(true);
		Assert.Contains("\"1\"", Saved("base"));
		store.SetInt("n", 2);
		PlayerLoop.Quit();
		Assert.Contains("\"2\"", Saved("base"));
		store.SetInt("n", 3);
		Object.Destroy(store.gameObject);
		Assert.Contains("\"3\"", Saved("base"));
		store = NewStore();
		// With this flag off, destroying the store saves nothing either: the file still holds 3,
		// not 4.
		store.saveOnApplicationPaused = false;
		store.SetInt("n", 4);
		Object.Destroy(store.gameObject);
		Assert.Contains("\"3\"", Saved("base"));
	}
}
