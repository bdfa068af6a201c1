/*
 * Wraps a native virtual-world SDK library through P/Invoke and exposes it as a managed Instance
 * object that raises .NET events. The constructor initializes the library, creates a native
 * handle, records the handle in a static table and installs one native callback for each of seven
 * world events. When native code calls back, a static handler looks up the Instance for that
 * handle, reads the event's fields through the attribute getters and raises the matching managed
 * event with a data object. Outgoing object operations work the other way: they write fields into
 * the handle's object attributes and then call the native operation, so those writes and the call
 * must not be interleaved with other use of the same handle.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace VP {
	public class Instance {
		/// <summary>
		/// Maps each native handle to its Instance so the static event handlers, which receive only
		/// the handle, can find the managed object to raise events on.
		/// </summary>
		private static Hashtable hash = new Hashtable();
		private IntPtr instance;
		/// <summary>
		/// These fields keep each delegate reachable for as long as the Instance exists. Native
		/// code holds only a function pointer, and if the garbage collector reclaimed the delegate,
		/// that pointer would no longer be valid.
		/// </summary>
		private VPNativeDelegate chat_delegate;
		private VPNativeDelegate avatar_add_delegate;
		private VPNativeDelegate avatar_change_delegate;
		private VPNativeDelegate avatar_delete_delegate;
		private VPNativeDelegate object_delegate;
		private VPNativeDelegate object_change_delegate;
		private VPNativeDelegate object_delete_delegate;
		private VPNativeCallbackDelegate object_add_callback_delegate;
		private VPNativeCallbackDelegate object_change_callback_delegate;
		private VPNativeCallbackDelegate object_delete_callback_delegate;

		// Declaration of native DLL interface methods
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_init(int version);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern IntPtr vp_create();
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_connect_universe(IntPtr instance, string host, int port);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_login(IntPtr instance, string username, string password, string botname);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_enter(IntPtr instance, string world);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_say(IntPtr instance, string message);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_state_change(IntPtr instance);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_wait(IntPtr instance, int time);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_event_set(IntPtr instance, int eventname, VPNativeDelegate functionpointer);
		
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern IntPtr vp_string(IntPtr instance, int name);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_string_set(IntPtr instance, int name, string value);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_int(IntPtr instance, int name);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern float vp_float(IntPtr instance, int name);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_float_set(IntPtr instance, int name, float value);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_int_set(IntPtr instance, int name, int value);
		
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern Instance vp_user_data(IntPtr instance);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern void vp_user_data_set(IntPtr instance, Instance data);
		
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern void vp_query_cell(IntPtr instance, int x, int z);
		
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_object_add(IntPtr instance);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_object_change(IntPtr instance);
		[DllImport("vpsdk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int vp_object_delete(IntPtr instance);

		/// <summary>
		/// The handle is added to the table before any handler is installed, so a handler that runs
		/// always finds its Instance. Hashtable.Add throws ArgumentException if the same handle
		/// value is already present.
		/// </summary>
		public Instance() {
			vp_init(1);
			instance = vp_create();
			hash.Add(instance, this);
			// Setup the watch-the-world message handlers
			chat_delegate = new VPNativeDelegate(event_chat);
			vp_event_set(instance, (int)events.VP_EVENT_CHAT, chat_delegate);
			avatar_add_delegate = new VPNativeDelegate(event_avatar_add);
			vp_event_set(instance, (int)events.VP_EVENT_AVATAR_ADD, avatar_add_delegate);
			avatar_change_delegate = new VPNativeDelegate(event_avatar_change);
			vp_event_set(instance, (int)events.VP_EVENT_AVATAR_CHANGE, avatar_change_delegate);
			avatar_delete_delegate = new VPNativeDelegate(event_avatar_delete);
			vp_event_set(instance, (int)events.VP_EVENT_AVATAR_DELETE, avatar_delete_delegate);
			object_delegate = new VPNativeDelegate(event_object);
			vp_event_set(instance, (int)events.VP_EVENT_OBJECT, object_delegate);
			object_change_delegate = new VPNativeDelegate(event_object_change);
			vp_event_set(instance, (int)events.VP_EVENT_OBJECT_CHANGE, object_change_delegate);
			object_delete_delegate = new VPNativeDelegate(event_object_delete);
			vp_event_set(instance, (int)events.VP_EVENT_OBJECT_DELETE, object_delete_delegate);
		}

		public event EventChatDelegate EventChat;

		/// <summary>
		/// A new avatar comes on to the world the bot is in.
		/// </summary>
		public event EventAvatarAddDelegate EventAvatarAdd;

		/// <summary>
		/// An avatar changed their position.
		/// </summary>
		public event EventAvatarChangeDelegate EventAvatarChange;

		/// <summary>
		/// An avatar left the world.
		/// </summary>
		public event EventAvatarDeleteDelegate EventAvatarDelete;

		/// <summary>
		/// An object was added to the world.
		/// </summary>
		public event EventObjectDelegate EventObject;

		/// <summary>
		/// An object was deleted from the world.
		/// </summary>
		public event EventObjectDeleteDelegate EventObjectDelete;

		/// <summary>
		/// An object was changed in the world.
		/// </summary>
		public event EventObjectChangeDelegate EventObjectChange;

		/// <summary>
		/// Cdecl on the delegate makes the function pointer handed to vp_event_set match the
		/// calling convention of the native caller.
		/// </summary>
		[UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
		private delegate void VPNativeDelegate(IntPtr instance);

		private delegate void VPNativeCallbackDelegate(IntPtr instance, int rc);

		public delegate void EventChatDelegate(Instance sender, ChatMessage data);
		public delegate void EventAvatarAddDelegate(Instance sender, AvatarData data);
		public delegate void EventAvatarChangeDelegate(Instance sender, AvatarData data);
		public delegate void EventAvatarDeleteDelegate(Instance sender, AvatarDeleteData data);
		public delegate void EventObjectDelegate(Instance sender, ObjectData data);
		/// <summary>
		/// Unlike the other events, the payload is typed object; event_object_delete passes the
		/// deleted object's ID as a boxed int.
		/// </summary>
		public delegate void EventObjectDeleteDelegate(Instance sender, object data);
		public delegate void EventObjectChangeDelegate(Instance sender, ObjectData data);
		/// <summary>
		/// ReasonCode carries the result, and object_id and reference identify the object and the
		/// request.
		/// </summary>
		public delegate void ObjectCallbackDelegate(Instance sender, ReasonCode rc, int object_id, int reference);

		/// <summary>
		/// Copies the native ANSI string into a managed string; a null native pointer gives a null
		/// string.
		/// </summary>
		private string GetString(StringAttribute name) {
			return Marshal.PtrToStringAnsi(vp_string(instance,(int)name));
		}
		
		private float GetFloat(FloatAttribute name) {
			return vp_float(instance,(int)name);
		}
		
		private int GetInt(IntAttribute name) {
			return vp_int(instance,(int)name);
		}

		private void SetString(StringAttribute name, string value) {
			vp_string_set(instance,(int)name,value);
		}

		private void SetFloat(FloatAttribute name, float value) {
			vp_float_set(instance,(int)name,value);
		}
		
		private void SetInt(IntAttribute name, int value) {
			vp_int_set(instance,(int)name,value);
		}
		
		/// <summary>
		/// The Hashtable indexer returns null for an unknown handle, and each handler dereferences
		/// the result straight away, so every handle that fires events must be registered.
		/// </summary>
		private static Instance GetSdk(IntPtr instance) {
			return (Instance)hash[instance];
		}
		
		~Instance() {
			hash.Remove(instance);
		}
		
		/// <summary>
		/// Returns the raw native result code; cast it to ReasonCode to compare, where 0 is
		/// Success.
		/// </summary>
		public int Connect(string server, int port)
		{
			return vp_connect_universe(instance, server, port);
		}
		
		public int Login(string username, string password, string botname)
		{
			return vp_login(instance, username, password, botname);
		}
		
		public int Enter(string world)
		{
			return vp_enter(instance, world);
		}
		
		public int Say(string message)
		{
			return vp_say(instance, message);
		}
		
		public void QueryCell(int x,int z)
		{
			vp_query_cell(instance, x, z);
		}
		
		/// <summary>
		/// Stages each field in the handle's object attributes and then issues the add, which reads
		/// those staged values. ID is not written because the add here carries none, and Data,
		/// UserID and Time are not sent. The staged values stay on the handle until the next write
		/// overwrites them.
		/// </summary>
		public int ObjectAdd(ObjectData obj) {
			SetString(StringAttribute.VP_OBJECT_MODEL,obj.Model);
			SetString(StringAttribute.VP_OBJECT_DESCRIPTION,obj.Description);
			SetString(StringAttribute.VP_OBJECT_ACTION,obj.Action);
			SetInt(IntAttribute.VP_OBJECT_TYPE,obj.Type);
			SetFloat(FloatAttribute.VP_OBJECT_X,obj.X);
			SetFloat(FloatAttribute.VP_OBJECT_Y,obj.Y);
			SetFloat(FloatAttribute.VP_OBJECT_Z,obj.Z);
			SetFloat(FloatAttribute.VP_OBJECT_YAW,obj.Yaw);
			SetFloat(FloatAttribute.VP_OBJECT_PITCH,obj.Pitch);
			SetFloat(FloatAttribute.VP_OBJECT_ROLL,obj.Roll);
			return vp_object_add(instance);
		}
		
		/// <summary>
		/// Works like ObjectAdd but writes the ID first, so the native change targets that existing
		/// object. Every other staged field is overwritten, so any field left unset in obj replaces
		/// the object's current value.
		/// </summary>
		public int ObjectChange(ObjectData obj) {
			SetInt(IntAttribute.VP_OBJECT_ID,obj.ID);
			SetString(StringAttribute.VP_OBJECT_MODEL,obj.Model);
			SetString(StringAttribute.VP_OBJECT_DESCRIPTION,obj.Description);
			SetString(StringAttribute.VP_OBJECT_ACTION,obj.Action);
			SetInt(IntAttribute.VP_OBJECT_TYPE,obj.Type);
			SetFloat(FloatAttribute.VP_OBJECT_X,obj.X);
			SetFloat(FloatAttribute.VP_OBJECT_Y,obj.Y);
			SetFloat(FloatAttribute.VP_OBJECT_Z,obj.Z);
			SetFloat(FloatAttribute.VP_OBJECT_YAW,obj.Yaw);
			SetFloat(FloatAttribute.VP_OBJECT_PITCH,obj.Pitch);
			SetFloat(FloatAttribute.VP_OBJECT_ROLL,obj.Roll);
			return vp_object_change(instance);
		}
		
		/// <summary>
		/// Only the ID is staged; any model or position values left from an earlier add or change
		/// remain on the handle but are not needed here.
		/// </summary>
		public int ObjectDelete(int ID) {
			SetInt(IntAttribute.VP_OBJECT_ID,ID);
			return vp_object_delete(instance);
		}

		/// <summary>
		/// X, Y, Z, Yaw and Pitch each read and write one of the bot's own VP_MY_* float attributes
		/// on every access, with nothing cached on the managed side. For example, setting X to 5
		/// followed by reading X calls vp_float_set and then vp_float. There is no matching Roll
		/// property.
		/// </summary>
		public float X {
			get { return vp_float(instance,(int)FloatAttribute.VP_MY_X); }
			set { vp_float_set(instance,(int)FloatAttribute.VP_MY_X,value); }
		}

		public float Y {
			get { return vp_float(instance,(int)FloatAttribute.VP_MY_Y); }
			set { vp_float_set(instance,(int)FloatAttribute.VP_MY_Y,value); }
		}

		public float Z {
			get { return vp_float(instance,(int)FloatAttribute.VP_MY_Z); }
			set { vp_float_set(instance,(int)FloatAttribute.VP_MY_Z,value); }
		}

		public float Yaw {
			get { return vp_float(instance,(int)FloatAttribute.VP_MY_YAW); }
			set { vp_float_set(instance,(int)FloatAttribute.VP_MY_YAW,value); }
		}

		public float Pitch {
			get { return vp_float(instance,(int)FloatAttribute.VP_MY_PITCH); }
			set { vp_float_set(instance,(int)FloatAttribute.VP_MY_PITCH,value); }
		}
		
		public int State_Change() {
			return vp_state_change(instance);
		}
		
		public int Wait(int milliseconds)
		{
			return vp_wait(instance, milliseconds);
		}
		
		/// <summary>
		/// Every field is read while the handler is running, so the values describe the event being
		/// delivered now. If no subscriber is attached, the attributes are not read at all.
		/// </summary>
		private static void event_chat(IntPtr instance) {
			Instance sdk = GetSdk(instance);
			if (sdk.EventChat != null)
				sdk.EventChat(
					sdk,
					new ChatMessage(
						vp_int(instance, (int)IntAttribute.VP_AVATAR_SESSION),
						sdk.GetString (StringAttribute.VP_AVATAR_NAME),
						sdk.GetString (StringAttribute.VP_CHAT_MESSAGE)
						)
					);
		}

		/// <summary>
		/// Add and change build AvatarData from the same eight attributes in the same order, so the
		/// two events deliver identically shaped snapshots.
		/// </summary>
		private static void event_avatar_add(IntPtr instance) {
			Instance sdk = GetSdk(instance);
			if (sdk.EventAvatarAdd != null)
				sdk.EventAvatarAdd(
					sdk,
					new AvatarData(
						vp_int(instance, (int)IntAttribute.VP_AVATAR_SESSION),
						vp_int(instance, (int)IntAttribute.VP_AVATAR_TYPE),
						sdk.GetString(StringAttribute.VP_AVATAR_NAME),
						vp_float(instance, (int)FloatAttribute.VP_AVATAR_X),
						vp_float(instance, (int)FloatAttribute.VP_AVATAR_Y),
						vp_float(instance, (int)FloatAttribute.VP_AVATAR_Z),
						vp_float(instance, (int)FloatAttribute.VP_AVATAR_YAW),
						vp_float(instance, (int)FloatAttribute.VP_AVATAR_PITCH)
						)
					);
		}

		private static void event_avatar_change(IntPtr instance) {
			Instance sdk = GetSdk(instance);
			if (sdk.EventAvatarChange != null)
				sdk.EventAvatarChange(
					sdk,
					new AvatarData(
						vp_int(instance, (int)IntAttribute.VP_AVATAR_SESSION),
						vp_int(instance, (int)IntAttribute.VP_AVATAR_TYPE),
						sdk.GetString(StringAttribute.VP_AVATAR_NAME),
						vp_float(instance, (int)FloatAttribute.VP_AVATAR_X),
						vp_float(instance, (int)FloatAttribute.VP_AVATAR_Y),
						vp_float(instance, (int)FloatAttribute.VP_AVATAR_Z),
						vp_float(instance, (int)FloatAttribute.VP_AVATAR_YAW),
						vp_float(instance, (int)FloatAttribute.VP_AVATAR_PITCH)
						)
					);
		}

		/// <summary>
		/// Only the session and name are read, since AvatarDeleteData holds nothing else.
		/// </summary>
		private static void event_avatar_delete(IntPtr instance) {
			Instance sdk = GetSdk(instance);
			if (sdk.EventAvatarDelete != null)
				sdk.EventAvatarDelete(
					sdk,
					new AvatarDeleteData(
						vp_int(instance, (int)IntAttribute.VP_AVATAR_SESSION),
						sdk.GetString (StringAttribute.VP_AVATAR_NAME)
						)
					);
		}

		/// <summary>
		/// Data is always an empty array because no byte attribute is read from the handle. The
		/// remaining fourteen constructor arguments follow the ObjectData parameter order exactly,
		/// so changing that constructor means changing all three object handlers.
		/// </summary>
		private static void event_object(IntPtr instance) {
			Instance sdk = GetSdk(instance);
			if (sdk.EventObject != null)
				sdk.EventObject(
					sdk,
					new ObjectData(
						vp_int(instance, (int)IntAttribute.VP_OBJECT_ID),
						vp_int(instance, (int)IntAttribute.VP_OBJECT_TYPE),
						sdk.GetString(StringAttribute.VP_OBJECT_MODEL),
						sdk.GetString(StringAttribute.VP_OBJECT_DESCRIPTION),
						sdk.GetString(StringAttribute.VP_OBJECT_ACTION),
						vp_float(instance, (int)FloatAttribute.VP_OBJECT_X),
						vp_float(instance, (int)FloatAttribute.VP_OBJECT_Y),
						vp_float(instance, (int)FloatAttribute.VP_OBJECT_Z),
						vp_float(instance, (int)FloatAttribute.VP_OBJECT_YAW),
						vp_float(instance, (int)FloatAttribute.VP_OBJECT_PITCH),
						vp_float(instance, (int)FloatAttribute.VP_OBJECT_ROLL),
						new Byte[0],
						vp_int(instance, (int)IntAttribute.VP_OBJECT_USER_ID),
						vp_int(instance, (int)IntAttribute.VP_OBJECT_TIME)
						)
					);
		}

		/// <summary>
		/// Reads the same attributes as event_object and builds the same ObjectData shape.
		/// </summary>
		private static void event_object_change(IntPtr instance) {
			Instance sdk = GetSdk(instance);
			if (sdk.EventObjectChange != null)
				sdk.EventObjectChange(
					sdk,
					new ObjectData(
						vp_int(instance, (int)IntAttribute.VP_OBJECT_ID),
						vp_int(instance, (int)IntAttribute.VP_OBJECT_TYPE),
						sdk.GetString(StringAttribute.VP_OBJECT_MODEL),
						sdk.GetString(StringAttribute.VP_OBJECT_DESCRIPTION),
						sdk.GetString(StringAttribute.VP_OBJECT_ACTION),
						vp_float(instance, (int)FloatAttribute.VP_OBJECT_X),
						vp_float(instance, (int)FloatAttribute.VP_OBJECT_Y),
						vp_float(instance, (int)FloatAttribute.VP_OBJECT_Z),
						vp_float(instance, (int)FloatAttribute.VP_OBJECT_YAW),
						vp_float(instance, (int)FloatAttribute.VP_OBJECT_PITCH),
						vp_float(instance, (int)FloatAttribute.VP_OBJECT_ROLL),
						new Byte[0],
						vp_int(instance, (int)IntAttribute.VP_OBJECT_USER_ID),
						vp_int(instance, (int)IntAttribute.VP_OBJECT_TIME)
						)
					);
		}

		/// <summary>
		/// Only the ID is read; the int is boxed into the object-typed delegate parameter.
		/// </summary>
		private static void event_object_delete(IntPtr instance) {
			Instance sdk = GetSdk(instance);
			if (sdk.EventObjectDelete != null)
				sdk.EventObjectDelete(sdk, vp_int(instance, (int)IntAttribute.VP_OBJECT_ID));
		}
	}
	
	/// <summary>
	/// Each value is sent as an int to vp_event_set, so the order must match the native numbering.
	/// Inserting a member shifts every later value; for example, VP_EVENT_OBJECT is 4 only because
	/// four members come before it. VP_HIGHEST_EVENT follows the last real event.
	/// </summary>
	internal enum events {
		VP_EVENT_CHAT=0,
		VP_EVENT_AVATAR_ADD,
		VP_EVENT_AVATAR_CHANGE,
		VP_EVENT_AVATAR_DELETE,
		VP_EVENT_OBJECT,
		VP_EVENT_OBJECT_CHANGE,
		VP_EVENT_OBJECT_DELETE,
		VP_EVENT_OBJECT_CLICK,
		VP_EVENT_WORLD_LIST,
		VP_HIGHEST_EVENT
	};

	/// <summary>
	/// Same positional-numbering rule as events.
	/// </summary>
	internal enum callbacks {
		VP_CALLBACK_OBJECT_ADD=0,
		VP_CALLBACK_OBJECT_CHANGE,
		VP_CALLBACK_OBJECT_DELETE,
		VP_HIGHEST_CALLBACK
	};

	/// <summary>
	/// The int value of each member selects a native string slot through vp_string and
	/// vp_string_set, so members must stay in their current order; VP_HIGHEST_STRING follows the
	/// last real slot.
	/// </summary>
	internal enum StringAttribute
	{
		VP_AVATAR_NAME=0,
		VP_CHAT_MESSAGE,
		VP_OBJECT_MODEL,
		VP_OBJECT_ACTION,
		VP_OBJECT_DESCRIPTION,
		VP_WORLD_NAME,
		VP_USER_NAME,
		VP_USER_EMAIL,
		VP_HIGHEST_STRING
	};
	
	/// <summary>
	/// Positional like the other attribute enums: VP_OBJECT_X is 10 because ten members come before
	/// it. Avatar, own-position and object coordinates are separate slots, so writing VP_MY_X
	/// leaves VP_AVATAR_X untouched.
	/// </summary>
	internal enum FloatAttribute
	{
		VP_AVATAR_X=0,
		VP_AVATAR_Y,
		VP_AVATAR_Z,
		VP_AVATAR_YAW,
		VP_AVATAR_PITCH,
		VP_MY_X,
		VP_MY_Y,
		VP_MY_Z,
		VP_MY_YAW,
		VP_MY_PITCH,
		VP_OBJECT_X,
		VP_OBJECT_Y,
		VP_OBJECT_Z,
		VP_OBJECT_YAW,
		VP_OBJECT_PITCH,
		VP_OBJECT_ROLL,
		VP_HIGHEST_FLOAT
	};
	
	/// <summary>
	/// Positional values passed to vp_int and vp_int_set; VP_OBJECT_ID, which ObjectChange and
	/// ObjectDelete stage, is 3.
	/// </summary>
	internal enum IntAttribute
	{
		VP_AVATAR_SESSION=0,
		VP_AVATAR_TYPE,
		VP_MY_TYPE,
		VP_OBJECT_ID,
		VP_OBJECT_TYPE,
		VP_OBJECT_TIME,
		VP_OBJECT_USER_ID,
		VP_WORLD_STATE,
		VP_WORLD_USERS,
		VP_REFERENCE_NUMBER,
		VP_USER_ID,
		VP_USER_REGISTRATION_TIME,
		VP_USER_ONLINE_TIME,
		VP_USER_LAST_LOGIN,
		VP_HIGHEST_INT
	};

	/// <summary>
	/// The explicit values are the native result codes. Connect, Login, Enter, Say, ObjectAdd,
	/// ObjectChange, ObjectDelete, State_Change and Wait return raw ints, which can be cast to this
	/// enum for comparison.
	/// </summary>
	public enum ReasonCode {	
		Success=0,
		Version_Mismatch=1,
		Not_Initialized=2,
		Already_Initialized=3,
		String_Too_Long=4,
		Invalid_Password=5,
		World_Not_Found=6,
		World_Login_Error=7,
		Not_In_World=8,
		Connection_Error=9,
		No_Instance=10,
		Not_Implemented=11,
		No_Such_Attribute=12,
		Not_Allowed=13
	};

	/// <summary>
	/// Filled by the avatar add and change handlers with values copied at event time, so the object
	/// stays valid after the handler returns and the native attributes move on to another event.
	/// </summary>
	public class AvatarData
	{
		public int Session;
		public int Type;
		public string Name;
		public float X;
		public float Y;
		public float Z;
		public float Yaw;
		public float Pitch;
		
		public AvatarData(int session,int type, string name, float x, float y, float z, float yaw, float pitch) {
			Session=session;
			Type=type;
			Name=name;
			X=x;
			Y=y;
			Z=z;
			Yaw=yaw;
			Pitch=pitch;
		}
	}

	/// <summary>
	/// Carries only the session and name of the avatar that left.
	/// </summary>
	public class AvatarDeleteData
	{
		public int Session;
		public string Name;
		
		public AvatarDeleteData(int session,string name) {
			Session=session;
			Name=name;
		}
	}

	/// <summary>
	/// Session is read from the avatar session attribute, and User from the avatar name.
	/// </summary>
	public class ChatMessage
	{
		public int Session;
		public string User;
		public string Text;
		
		public ChatMessage(int session,string user,string text) {
			Session=session;
			User=user;
			Text=text;
		}
	}

	/// <summary>
	/// Used both as the payload of incoming object events and as the input to ObjectAdd and
	/// ObjectChange. Outgoing calls send only ID, Type, Model, Description, Action and the six
	/// position and rotation floats.
	/// </summary>
	public class ObjectData
	{
		public int ID;
		public int Type;
		public string Model;
		public string Description;
		public string Action;
		public float X;
		public float Y;
		public float Z;
		public float Yaw;
		public float Pitch;
		public float Roll;
		public Byte[] Data;
		public int UserID;
		public int Time;
		
		/// <summary>
		/// Leaves the strings null and the numbers zero, so callers set each field before passing
		/// the object to ObjectAdd or ObjectChange.
		/// </summary>
		public ObjectData() {
		}
		
		public ObjectData(int id,int type,string model,string description,string action,float x,float y,float z,float yaw,float pitch,float roll,Byte[] data,int user_id,int time) {
			ID=id;
			Type=type;
			Model=model;
			Description=description;
			Action=action;
			X=x;
			Y=y;
			Z=z;
			Yaw=yaw;
			Pitch=pitch;
			Roll=roll;
			Data=data;
			UserID=user_id;
			Time=time;
		}
		
		/// <summary>
		/// Sets ID to 0, for building an object to pass to ObjectAdd, which does not send an ID.
		/// </summary>
		public ObjectData(int type,string model,string description,string action,float x,float y,float z,float yaw,float pitch,float roll,Byte[] data,int user_id,int time) {
			ID=0;
			Type=type;
			Model=model;
			Description=description;
			Action=action;
			X=x;
			Y=y;
			Z=z;
			Yaw=yaw;
			Pitch=pitch;
			Roll=roll;
			Data=data;
			UserID=user_id;
			Time=time;
		}
	}

}
