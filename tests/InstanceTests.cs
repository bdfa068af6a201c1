/*
 * Checks that Instance signs in, relays chat, reports avatar and object changes, and returns
 * ReasonCode values, using a universe at localhost:57000. That universe is shared by every test,
 * so parallel runs are turned off and each test enters its own world. Handlers are attached after
 * Join and still fire, because queued events are delivered only when Wait is called. Each test
 * then asserts on what its handlers captured.
 */
using System.Collections.Generic;
using VP;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs VP.Instance against the stand-in vpsdk (stubs/vpsdk.c). Its one universe is shared by
/// every test, so each test enters a world of its own.
/// </summary>
public class InstanceTests {
	/// <summary>
	/// Return codes are not checked here, so a failed sign-in only shows up later as a missing
	/// event or a null value.
	/// </summary>
	private static Instance Join(string world, string botname) {
		Instance bot = new Instance();
		bot.Connect("localhost", 57000);
		bot.Login("user", "password", botname);
		bot.Enter(world);
		return bot;
	}

	[Fact]
	public void SignInSucceeds() {
		Instance bot = new Instance();
		Assert.Equal(0, bot.Connect("localhost", 57000));
		Assert.Equal(0, bot.Login("user", "password", "bot"));
		Assert.Equal(0, bot.Enter("sign-in"));
	}

	[Fact]
	public void SayReachesAnotherInstance() {
		Instance speaker = Join("chat", "speaker"), listener = Join("chat", "listener");
		int session = 0;
		ChatMessage heard = null;
		// The session comes from the add event for speaker, so the assertion below ties the chat
		// line to that avatar.
		listener.EventAvatarAdd += (sender, avatar) => session = avatar.Session;
		listener.EventChat += (sender, chat) => heard = chat;
		speaker.Say("hello");
		listener.Wait(0);
		Assert.Equal((session, "speaker", "hello"), (heard.Session, heard.User, heard.Text));
		Assert.NotEqual(0, session);
	}

	[Fact]
	public void AvatarsAreAddedChangedAndDeleted() {
		Instance watcher = Join("avatars", "watcher"), walker = Join("avatars", "walker");
		AvatarData added = null, changed = null;
		AvatarDeleteData deleted = null;
		watcher.EventAvatarAdd += (sender, avatar) => added = avatar;
		watcher.EventAvatarChange += (sender, avatar) => changed = avatar;
		watcher.EventAvatarDelete += (sender, avatar) => deleted = avatar;
		walker.X = 1; walker.Y = 2; walker.Z = 3; walker.Yaw = 90; walker.Pitch = 10;
		walker.State_Change();
		// Entering a different world takes walker out of "avatars", which gives watcher its delete
		// event.
		walker.Enter("avatars elsewhere");
		watcher.Wait(0);
		Assert.Equal("walker", added.Name);
		Assert.Equal((added.Session, 1f, 2f, 3f, 90f, 10f), (changed.Session, changed.X, changed.Y, changed.Z, changed.Yaw, changed.Pitch));
		Assert.Equal((added.Session, "walker"), (deleted.Session, deleted.Name));
	}

	[Fact]
	public void AddedObjectIsFoundInItsCellAndChanged() {
		Instance builder = Join("objects", "builder");
		// The chair is placed at X 1.5 and the table at X 11. Only the chair is expected back from
		// cell (0,0), so Assert.Single also checks that the query is limited to one cell.
		builder.ObjectAdd(new ObjectData(0, "chair", "a chair", "red", 1.5f, 0f, 2.5f, 90f, 0f, 0f, new byte[0], 0, 0));
		builder.ObjectAdd(new ObjectData(0, "table", "a table", "", 11f, 0f, 2.5f, 0f, 0f, 0f, new byte[0], 0, 0));
		Instance finder = Join("objects", "finder");
		List<ObjectData> found = new List<ObjectData>();
		ObjectData changed = null;
		finder.EventObject += (sender, obj) => found.Add(obj);
		finder.EventObjectChange += (sender, obj) => changed = obj;
		finder.QueryCell(0, 0);
		finder.Wait(0);
		ObjectData chair = Assert.Single(found);
		Assert.Equal(("chair", "a chair", "red", 1.5f, 2.5f, 90f), (chair.Model, chair.Description, chair.Action, chair.X, chair.Z, chair.Yaw));
		// The object was added with ID 0, and the universe is expected to assign a nonzero ID.
		Assert.NotEqual(0, chair.ID);
		chair.Model = "stool";
		chair.X = 3f;
		finder.ObjectChange(chair);
		finder.Wait(0);
		Assert.Equal((chair.ID, "stool", 3f), (changed.ID, changed.Model, changed.X));
	}

	[Fact]
	public void DeletedObjectIsReportedAndGone() {
		Instance builder = Join("deletes", "builder");
		builder.ObjectAdd(new ObjectData(0, "chair", "a chair", "red", 1f, 0f, 1f, 0f, 0f, 0f, new byte[0], 0, 0));
		// Anything queued by the add is handled here, before found starts collecting, so found
		// holds only query results.
		builder.Wait(0);
		List<ObjectData> found = new List<ObjectData>();
		object deleted = null;
		builder.EventObject += (sender, obj) => found.Add(obj);
		builder.EventObjectDelete += (sender, id) => deleted = id;
		builder.QueryCell(0, 0);
		builder.Wait(0);
		int chair = Assert.Single(found).ID;
		found.Clear();
		builder.ObjectDelete(chair);
		// A second query after the delete must return nothing, showing the chair is gone and not
		// just reported as deleted.
		builder.QueryCell(0, 0);
		builder.Wait(0);
		Assert.Equal(chair, deleted);
		Assert.Empty(found);
	}

	[Fact]
	public void EventWithoutSubscriberIsSkipped() {
		Instance bot = Join("quiet", "quiet");
		bot.Say("nobody listens");
		// Chat arrives with no handler attached, and Wait must still return Success.
		Assert.Equal(ReasonCode.Success, (ReasonCode)bot.Wait(0));
	}

	[Fact]
	public void ReturnCodesCastToReasonCode() {
		Instance bot = new Instance();
		// Login without Connect gives Not_Initialized, and Say without Enter gives Not_In_World.
		Assert.Equal(ReasonCode.Not_Initialized, (ReasonCode)bot.Login("user", "password", "bot"));
		Assert.Equal(ReasonCode.Not_In_World, (ReasonCode)bot.Say("hello"));
	}
}
