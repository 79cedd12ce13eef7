using System.Collections.Generic;
using System.Drawing;
using NativeCAD;
using Xunit;

public class MessagePostingTests
{
	static List<NativeHost.Message> Run(System.Action post)
	{
		var seen = new List<NativeHost.Message>();
		NativeHost.WindowProc = m => { seen.Add(m); return 0; };
		post();
		NativeHost.Pump();
		NativeHost.WindowProc = null;
		return seen;
	}

	[Fact]
	public void CommandHandler_PostsWmCommandWithTheCommandId_AndSendRunsAtOnce()
	{
		var seen = Run(() => new CommandHandler(4711).Post());
		var m = Assert.Single(seen);
		Assert.Equal(273u, m.Msg);
		Assert.Equal(4711ul, m.WParam);

		seen.Clear();
		NativeHost.WindowProc = m2 => { seen.Add(m2); return 1; };
		new CommandHandler(12).Send();
		NativeHost.WindowProc = null;
		Assert.Equal(12ul, Assert.Single(seen).WParam);
	}

	[Fact]
	public void PostMessageHandler_PostsItsMessage_WithSignExtendedWParam_InOrder()
	{
		var seen = Run(() =>
		{
			var h = new PostMessageHandler(0x8001);
			h.Run();
			h.RunWParam(-1);
			h.RunLParam(-5);
		});
		Assert.Equal(3, seen.Count);
		Assert.All(seen, m => Assert.Equal(0x8001u, m.Msg));
		Assert.Equal(ulong.MaxValue, seen[1].WParam);
		Assert.Equal(-5L, seen[2].LParam);
	}
}

public class MarshallingTests
{
	[Fact]
	public unsafe void UnmanagedStringBuffer_CopiesUtf16_AndNullGivesZero()
	{
		ushort* p;
		using (var buffer = new msclr.interop.UnmanagedStringBuffer(&p, "Ablage ä"))
			Assert.Equal("Ablage ä", new string((char*)p));
		using (new msclr.interop.UnmanagedStringBuffer(&p, null))
			Assert.True(p == null);
	}
}

public class PolygonInfoTests
{
	[Fact]
	public void IsValid_NeedsTwoPoints()
	{
		var polygon = new h.PolygonInfo { points_ = new List<Point> { new Point(0, 0) } };
		Assert.False(polygon.IsValid());
		polygon.points_.Add(new Point(1, 1));
		Assert.True(polygon.IsValid());
	}
}
