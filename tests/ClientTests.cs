/*
 * Drives the client's mainform, phrase window and key interceptor on one STA thread with a message
 * loop, as the client itself runs them. Ui.Run marshals each test body onto that thread and
 * rethrows any fault from it in the calling test. Recorder stands between the form and a real
 * dictlib as a transparent proxy, logging each call as name(args) so tests can assert which pages
 * were asked for. The dictionary and settings file are static fields on mainform that each test
 * sets for itself. The hotkey tests press real keys through xdotool, so they need an X display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using dict;
using Xunit;

/// <summary>Runs test code on one UI thread with a message loop, as the client runs.</summary>
static class Ui
{
	/// <summary>
	/// Created once and kept for the whole run; its thread owns the message loop every Run uses.
	/// </summary>
	static Control host;

	static void Start()
	{
		if (host != null) return;
		var ready = new ManualResetEvent(false);
		// Reading Handle forces the window handle to exist before ready is set, because Invoke on
		// a control without a handle cannot marshal.
		var t = new Thread(() => { host = new Control(); host.CreateControl(); var h = host.Handle; ready.Set(); Application.Run(); });
		// STA must be set before the thread starts; WinForms and the clipboard need it.
		t.SetApartmentState(ApartmentState.STA);
		// Background, so the never-ending Application.Run does not keep the test process alive.
		t.IsBackground = true;
		t.Start();
		ready.WaitOne();
	}

	public static void Run(Action a)
	{
		Exception err = null;
		Start();
		// Invoke runs the action synchronously on the UI thread; a fault there, such as a failed
		// assertion, is caught and rethrown here wrapped, so it fails the calling test instead of
		// breaking the loop.
		host.Invoke((MethodInvoker)(() => { try { a(); } catch (Exception e) { err = e; } }));
		if (err != null) throw new Exception("on the UI thread", err);
	}
}

/// <summary>Records the calls made to dictlib through a transparent proxy and passes them on.</summary>
class Recorder : RealProxy
{
	readonly lib5.dictlib target;
	public readonly List<string> Calls = new List<string>();
	public Recorder(lib5.dictlib target) : base(typeof(lib5.dictlib)) { this.target = target; }
	public override IMessage Invoke(IMessage msg)
	{
		var call = (IMethodCallMessage)msg;
		// Only in-arguments are joined, so out parameters like SearchWord's found never show; an
		// empty string leaves two commas, as in DictPrepare(1001,,dict.css,SYN_DIC,False).
		Calls.Add(call.MethodName + "(" + string.Join(",", call.InArgs) + ")");
		// Executes the call on the real dictlib and carries its return and out values back through
		// the proxy.
		return RemotingServices.ExecuteMessage(target, call);
	}
}

// The client's lookup, phrase window and settings.
[Collection("client")]
public class ClientTests : IClassFixture<DictlibFixture>
{
	readonly lib5.dictlib local;
	public ClientTests(DictlibFixture f)
	{
		local = f.Dict;
		// A fresh temp file name per test instance keeps saved settings from one test out of
		// another.
		mainform.settingsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
	}

	static object Field(object o, string name)
	{
		// Reads a private instance field by name, for the phrase window's controls and the
		// interceptor's key sequence.
		return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	[Fact]
	public void LookupAsksForThePageOfTheChosenKind()
	{
		var rec = new Recorder(local);
		// The form takes its dictionary from the static mainform.dict5, so the proxy must be in
		// place before the form is used.
		mainform.dict5 = (lib5.dictlib)rec.GetTransparentProxy();
		Ui.Run(() =>
		{
			var f = new mainform();
			f.search.Text = "хата";
			f.lookup();
			Assert.Contains("GenerateWPar(хата,1001,dict.css,INFL_DIC)", rec.Calls);
			// The kinds list is indexed by the gldesc.dic value, so choosing SYN_DIC switches
			// lookup from GenerateWPar to DictPrepare.
			f.kinds.SelectedIndex = (int)gldescript.gldesc.dic.SYN_DIC;
			f.lookup();
			Assert.Contains("DictPrepare(1001,,dict.css,SYN_DIC,False)", rec.Calls);
			rec.Calls.Clear();
			f.search.Text = "слон"; // not in the list: no page is asked for
			f.lookup();
			Assert.Equal(new[] { "SearchWord" }, rec.Calls.Select(c => c.Split('(')[0]));
			f.Dispose();
		});
	}

	[Fact]
	public void PhraseologyLookupOpensThePhraseWindowAndItsLinksShowArticles()
	{
		var rec = new Recorder(local);
		mainform.dict5 = (lib5.dictlib)rec.GetTransparentProxy();
		Ui.Run(() =>
		{
			var f = new mainform();
			f.Show();
			f.kinds.SelectedIndex = (int)gldescript.gldesc.dic.PHRAS_DIC;
			f.search.Text = "дуб"; // no phraseologisms: nothing opens
			f.lookup();
			Assert.Null(f.phras);
			f.search.Text = "хата";
			f.lookup();
			Assert.True(f.phras.Visible);
			Assert.Equal(new[] { "вино́сити смі́ття з ха́ти", "моя́ ха́та скра́ю" },
				f.phras.phraseology.Cast<fdict.phrasdict.phraseology>().Select(p => p.phras));
			Assert.Equal(2, f.phras.list.VirtualListSize);
			// phrasVisible, the button that brings a hidden phrase window back, stays hidden while
			// the window is showing.
			Assert.False(f.phrasVisible.Visible);
			// Following an app: link is cancelled and handled by the form: id 12 fetches its
			// article with word count 4 and selects row 0, the row holding phrase 12.
			var nav = new WebBrowserNavigatingEventArgs(new Uri("app:12"), "");
			f.web_Navigating(mainform.web, nav); // a phraseologism clicked in the page
			Assert.True(nav.Cancel);
			Assert.Contains("getpharticle(12,4,dict.css,False)", rec.Calls);
			Assert.Equal(new[] { 0 }, f.phras.list.SelectedIndices.Cast<int>());
			f.web_Navigating(mainform.web, new WebBrowserNavigatingEventArgs(new Uri("app:11"), ""));
			Assert.Equal(new[] { 1 }, f.phras.list.SelectedIndices.Cast<int>());
			Assert.Contains("getpharticle(11,3,dict.css,False)", rec.Calls);
			f.Close();
		});
	}

	[Fact]
	public void PhraseWindowSearchesSelectsAndHides()
	{
		var rec = new Recorder(local);
		mainform.dict5 = (lib5.dictlib)rec.GetTransparentProxy();
		Ui.Run(() =>
		{
			var f = new mainform();
			f.Show();
			ArrayList list;
			// This phrase list comes straight from the real dictlib, so the call is not recorded.
			local.phrasPrepare(1001, out list);
			var v = new ViewPhras { phraseology = list };
			f.phras = v;
			v.Show(f);
			((ToolStripComboBox)Field(v, "SearchCombo")).Text = "моя хата";
			((ToolStripButton)Field(v, "sok")).PerformClick();
			Assert.Equal(new[] { 1 }, v.list.SelectedIndices.Cast<int>());
			Assert.Contains("getpharticle(11,3,dict.css,False)", rec.Calls);
			var keyUp = v.GetType().GetMethod("SearchCombo_KeyUp", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (string word in new[] { "вино", "моя" }) // Return in the combo: no dialog catches a fault
			{
				((ToolStripComboBox)Field(v, "SearchCombo")).Text = word;
				// The private handler is called by reflection with a null sender; searching вино
				// then моя must end on row 1 with article 11 fetched after article 12.
				keyUp.Invoke(v, new object[] { null, new KeyEventArgs(Keys.Return) });
			}
			Assert.Equal(new[] { 1 }, v.list.SelectedIndices.Cast<int>());
			Assert.True(rec.Calls.FindLastIndex(c => c.StartsWith("getpharticle(11,")) > rec.Calls.FindIndex(c => c.StartsWith("getpharticle(12,")));
			v.Close(); // the user closes it: it hides
			Assert.False(v.IsDisposed);
			Assert.False(v.Visible);
			Assert.True(f.phrasVisible.Visible);
			f.phrasVisible.PerformClick();
			Assert.True(v.Visible);
			Assert.False(f.phrasVisible.Visible);
			f.Close();
		});
	}

	[Fact]
	public void SettingsSavedAtCloseComeBackAtTheNextStart()
	{
		// The real dictlib, with no recorder, since only settings are checked here.
		mainform.dict5 = local;
		Ui.Run(() =>
		{
			var f = new mainform();
			Assert.Equal(10f, mainform.perobj.listSize); // no file yet: defaults
			mainform.perobj.fontFamily = "DejaVu Serif";
			mainform.perobj.listSize = 14;
			mainform.perobj.opacity = 80;
			f.Show();
			f.Close();
			// Clearing perobj after Close makes the next form load the settings back from
			// settingsFile instead of reusing the object.
			mainform.perobj = null;
			f = new mainform();
			Assert.Equal("DejaVu Serif", mainform.perobj.fontFamily);
			Assert.Equal(14f, mainform.perobj.listSize);
			Assert.Equal(80, mainform.perobj.opacity);
			f.Dispose();
		});
		File.Delete(mainform.settingsFile);
	}

	static void Xdotool(string args)
	{
		// Waits for xdotool to exit, so each key event has reached the X server before the next
		// step reads the keymap.
		System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdotool", args) { UseShellExecute = false }).WaitForExit();
	}

	// The hotkey: Ctrl held with C pressed twice, read from the X keyboard through stubs/winapi.cs.
	[Fact]
	public void CtrlWithCPressedTwiceIsIntercepted()
	{
		KeyIntercept ki = null;
		int raised = 0;
		Ui.Run(() => { ki = new KeyIntercept(); ki.Intercepted += (s, e) => raised++; });
		// Each key event is followed by one TryIntercept poll on the UI thread and then an empty
		// Run, a second pass through that thread's queue before the count is read.
		Action<string> step = keys => { Xdotool(keys); Ui.Run(ki.TryIntercept); Ui.Run(() => { }); };
		foreach (string k in new[] { "keydown ctrl", "keydown c", "keyup c", "keydown c", "keyup c" }) step(k);
		Assert.Equal(1, raised);
		// Ctrl is released and pressed again so a new sequence starts; one C under Ctrl must not
		// raise.
		foreach (string k in new[] { "keyup ctrl", "keydown ctrl", "keydown c", "keyup c", "keyup ctrl" }) step(k);
		Assert.Equal(1, raised); // a single C does not
		Assert.Empty((System.Collections.Generic.List<int>)Field(ki, "Sequence")); // both keys up: cleared
	}

	[Fact]
	public void HotkeyLooksUpTheClipboardsWord()
	{
		mainform.dict5 = local;
		mainform f = null;
		Ui.Run(() =>
		{
			f = new mainform();
			f.Show();
			f.kinds.SelectedIndex = (int)gldescript.gldesc.dic.PHRAS_DIC;
			// The clipboard is set inside Ui.Run because it needs the STA thread.
			Clipboard.SetText("хата");
		});
		// Nothing polls here; the form's own timer has to notice the keys, hence the pause after
		// each.
		foreach (string k in new[] { "keydown ctrl", "keydown c", "keyup c", "keydown c", "keyup c", "keyup ctrl" })
		{
			Xdotool(k);
			Thread.Sleep(150); // the window polls every 50 ms
		}
		Ui.Run(() =>
		{
			// The hotkey copied the clipboard word into the search box and ran a phraseology
			// lookup, opening the phrase window with both phrases.
			Assert.Equal("хата", f.search.Text);
			Assert.Equal(2, f.phras.phraseology.Count);
			f.Close();
		});
	}
}
