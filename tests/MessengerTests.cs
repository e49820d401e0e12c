/*
 * Checks the string-keyed messenger: listeners taking zero to three arguments are added, broadcast
 * to and removed; a message name stays bound to one delegate signature while it has listeners; and
 * a broadcast that demands a listener throws when there is none. Each test starts from an empty
 * event table, because the base class clears MessengerInternal.eventTable before and after each
 * test.
 */
using Xunit;

public class MessengerTests : GameTest
{
	[Fact]
	public void ListenersAreAddedBroadcastToAndRemoved()
	{
		int calls = 0;
		string got1 = null;
		int got2 = 0;
		float got3 = 0f;
		// The delegate is kept in a variable so that this same instance can be removed later. The
		// second "zero" listener is an inline lambda, so it stays registered.
		Callback none = () => calls++;
		Messenger.AddListener("zero", none);
		Messenger.AddListener("zero", () => calls += 10);
		Messenger<string>.AddListener("one", s => got1 = s);
		Messenger<string, int>.AddListener("two", (s, i) => got2 = i);
		Messenger<string, int, float>.AddListener("three", (s, i, f) => got3 = f);

		Messenger.Broadcast("zero");
		Messenger<string>.Broadcast("one", "hello");
		Messenger<string, int>.Broadcast("two", "x", 7);
		Messenger<string, int, float>.Broadcast("three", "x", 1, 2.5f);
		// Both "zero" listeners run: 1 + 10 gives 11.
		Assert.Equal(11, calls);
		Assert.Equal("hello", got1);
		Assert.Equal(7, got2);
		Assert.Equal(2.5f, got3);

		Messenger.RemoveListener("zero", none);
		Messenger.Broadcast("zero");
		// Only the +10 listener is left, so the second broadcast takes 11 to 21.
		Assert.Equal(21, calls);
	}

	[Fact]
	public void AListenerOfAnotherSignatureIsRefused()
	{
		// Once "msg" has a one-int listener, adding, removing or broadcasting under any other
		// signature throws instead of converting.
		Messenger<int>.AddListener("msg", i => { });
		Assert.Throws<MessengerInternal.ListenerException>(() => Messenger<string>.AddListener("msg", s => { }));
		Assert.Throws<MessengerInternal.ListenerException>(() => Messenger.RemoveListener("msg", () => { }));
		Assert.Throws<MessengerInternal.BroadcastException>(() => Messenger<string>.Broadcast("msg", "x"));
	}

	[Fact]
	public void AMessageWhoseLastListenerIsGoneTakesANewSignature()
	{
		Callback<int> handler = i => { };
		Messenger<int>.AddListener("msg", handler);
		// Removing the only listener frees the name, so the string listener below is accepted.
		Messenger<int>.RemoveListener("msg", handler);
		string got = null;
		Messenger<string>.AddListener("msg", s => got = s);
		Messenger<string>.Broadcast("msg", "ok");
		Assert.Equal("ok", got);
	}

	[Fact]
	public void AMessageThatRequiresAListenerIsRefusedWithNone()
	{
		// A broadcast with no listener is silent by default. Only REQUIRE_LISTENER makes it throw,
		// and the asserts below check that for each arity.
		Messenger.Broadcast("none");
		Assert.Throws<MessengerInternal.BroadcastException>(() => Messenger.Broadcast("none", MessengerMode.REQUIRE_LISTENER));
		Assert.Throws<MessengerInternal.BroadcastException>(() => Messenger<int>.Broadcast("none", 1, MessengerMode.REQUIRE_LISTENER));
		Assert.Throws<MessengerInternal.BroadcastException>(() => Messenger<int, int>.Broadcast("none", 1, 2, MessengerMode.REQUIRE_LISTENER));
		Assert.Throws<MessengerInternal.BroadcastException>(() => Messenger<int, int, int>.Broadcast("none", 1, 2, 3, MessengerMode.REQUIRE_LISTENER));
	}
}
