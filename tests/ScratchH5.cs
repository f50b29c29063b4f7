using System;
using System.IO;
using Xunit;
using Xunit.Abstractions;
namespace Game.Tests {
	public class ScratchH5 {
		readonly ITestOutputHelper _out;
		public ScratchH5(ITestOutputHelper o) { _out = o; }
		[Fact]
		public void Run() {
			var w = new StringWriter(); var old = Console.Out; Console.SetOut(w);
			try { typeof(StoreTests).GetMethod(File.ReadAllText("/tmp/h5/which").Trim()).Invoke(new StoreTests(), null); }
			finally { Console.SetOut(old); _out.WriteLine(w.ToString()); }
		}
	}
}
