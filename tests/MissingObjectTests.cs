/*
 * Checks the controls before any ActiveX object is attached. Members that reach the object throw
 * InvalidActiveXStateException on every status key, both bars and the new user key bar. The setter
 * of the mode key's move mappings checks its argument first. The assembly attribute makes all
 * tests here run one at a time.
 */
using System;
using System.Windows.Forms;
using BelneVel.AxControls;
using BelneVel.AxMoveStatKeyLib;
using BelneVel.AxNewUserKeyBar;
using BelneVel.AxParaStatKeyLib;
using BelneVel.AxSoftKeyLib;
using BelneVel.AxUserStatKeyLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AxControls.Tests
{
	/// <summary>
	/// The controls as a caller places them, before any ActiveX object is attached.
	/// </summary>
	public class MissingObjectTests
	{
		[Fact]
		public void MembersThatNeedTheObjectThrowWhileItIsMissing()
		{
			IStatusKey[] keys = { new AxCoordStatKey(), new AxModeStatKey(), new AxEAxisStatKey(), new AxStepStatKey(), new AxIncStatKey(),
				new AxOvProStatKey(), new AxOvJogStatKey(), new AxMoveStatKey(), new AxDomStatKey(), new AxParaStatKey(), new AxUserStatKey() };
			foreach (IStatusKey key in keys)
			{
				Assert.Throws<AxHost.InvalidActiveXStateException>(() => key.State);
				Assert.Throws<AxHost.InvalidActiveXStateException>(() => key.LogLevel = 1);
				Assert.Throws<AxHost.InvalidActiveXStateException>(() => key.DoKeyDown(false));
			}
			IKeyBar[] bars = { new AxSoftKeyBar(), new AxMenuBar() };
			foreach (IKeyBar bar in bars)
			{
				Assert.Throws<AxHost.InvalidActiveXStateException>(() => bar.Init());
				Assert.Throws<AxHost.InvalidActiveXStateException>(() => bar.IniFileName = "/tmp/bar.ini");
				Assert.Throws<AxHost.InvalidActiveXStateException>(() => ((IKeyBarTest)bar).ButtonNames);
			}
			AxNewUserKeyBar userBar = new AxNewUserKeyBar();
			Assert.Throws<AxHost.InvalidActiveXStateException>(() => userBar.RequireKeyBar("Modul", "Bar"));
			Assert.Throws<AxHost.InvalidActiveXStateException>(() => userBar.Version);
		}

		[Fact]
		public void ModeKeyMappingsNeedExactlySixEntries()
		{
			IModeKey key = new AxModeStatKey();
			// The length check runs with no object attached: null, five or seven entries give
			// ArgumentException rather than InvalidActiveXStateException.
			Assert.Throws<ArgumentException>(() => key.MoveKeyMappings = null);
			Assert.Throws<ArgumentException>(() => key.MoveKeyMappings = new short[5]);
			Assert.Throws<ArgumentException>(() => key.MoveKeyMappings = new short[7]);
		}
	}
}
