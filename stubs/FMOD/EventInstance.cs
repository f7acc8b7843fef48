// Stand-in for FMOD Studio's FMOD.Studio.EventInstance (the legacy class API): one playing of a sound
// event. It records what the game does to it (start, stop, volume, 3D position, release) and plays
// nothing.
namespace FMOD.Studio
{
	public class EventInstance
	{
		private ATTRIBUTES_3D _attributes;

		internal EventInstance(string path)
		{
			Path = path;
			Volume = 1f;
		}

		// Host/test read-outs of what was done to the instance.
		public string Path { get; private set; }

		public bool Started { get; private set; }

		public bool Stopped { get; private set; }

		public bool Released { get; private set; }

		public float Volume { get; private set; }

		public RESULT start()
		{
			Started = true;
			Stopped = false;
			return RESULT.OK;
		}

		public RESULT stop(STOP_MODE mode)
		{
			Stopped = true;
			return RESULT.OK;
		}

		public RESULT release()
		{
			Released = true;
			return RESULT.OK;
		}

		public RESULT setVolume(float volume)
		{
			Volume = volume;
			return RESULT.OK;
		}

		public RESULT get3DAttributes(out ATTRIBUTES_3D attributes)
		{
			attributes = _attributes;
			return RESULT.OK;
		}

		public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
		{
			_attributes = attributes;
			return RESULT.OK;
		}
	}
}
