/*
 * Describes which input program a setting refers to and keeps a list of stream copies for it.
 * Setting InputProgram, InputDevice or Index rebuilds the list through UpdateStreams; setting Name
 * does not.
 */
using System;
using System.Collections.Generic;

namespace SLGraphClient {
  public class SLGInputProgramSettings {
    private List<SLGStream> _streams;
    private SLGInputProgram _inputProgram;
    private SLGInputDevice _inputDevice;
    private string _name;
    private UInt32 _index;

    public SLGInputProgramSettings() {
      _streams = new List<SLGStream>();
    }

    public SLGInputProgram InputProgram
    {
      get
      {
        return _inputProgram;
      }

      set
      {
        // Also replaces the device with the program's own device, or with null.
        _inputProgram = value;
        if (_inputProgram != null)
        {
          _inputDevice = _inputProgram.Device;
        }
        else
        {
          _inputDevice = null;
        }
        UpdateStreams();
      }
    }

    public SLGInputDevice InputDevice
    {
      get
      {
        return _inputDevice;
      }

      set
      {
        // Leaves _inputProgram in place, so a program with the matching index still takes
        // precedence.
        _inputDevice = value;
        UpdateStreams();
      }
    }

    public string Name
    {
      get
      {
        return _name;
      }

      set
      {
        _name = value;
      }
    }

    public UInt32 Index
    {
      get
      {
        return _index;
      }

      set
      {
        _index = value;
        UpdateStreams();
      }
    }

    public IEnumerator<SLGStream> GetStreamsEnumerator() {
      return _streams.GetEnumerator();
    }

    /// <summary>
    /// Uses the assigned program directly when its Index equals _index; otherwise it asks the
    /// device's graph for the program at _index. With neither available, or no program found, the
    /// list stays empty.
    /// </summary>
    private void UpdateStreams() {
      _streams.Clear();
      if (_inputProgram != null && _inputProgram.Index == _index) {
        IEnumerator<SLGStream> enumerator = _inputProgram.GetStreamsEnumerator();
        enumerator.Reset();
        while (enumerator.MoveNext()) {
          _streams.Add(new SLGStream(enumerator.Current));
        }
      }
      else if (_inputDevice != null) {
        SLGProgram program = _inputDevice.Graph.GetInputProgram(_inputDevice, _index);
        if (program != null) {
          IEnumerator<SLGStream> enumerator = program.GetStreamsEnumerator();
          enumerator.Reset();
          while (enumerator.MoveNext()) {
            _streams.Add(new SLGStream(enumerator.Current));
          }
        }
      }
    }
  }
}
