/*
 * Plain mutable record for one character: its slot, player id, input source, local flag, integer
 * state and removal mark, each read and written through a property with no checks.
 */
using UnityEngine;
using Platform;

public class CharacterInfo {	
	private int _slot;	
	private int _playerId;
	private IPlatformInput _input;
	private bool _local;
	private int _state;
	private bool _remove;

	public int Slot{
		get{ return _slot; }
		set{ _slot = value; }
	}
	
	public int PlayerId{
		get{ return _playerId; }
		set{ _playerId = value; }
	}
	
	public IPlatformInput Input{
		get{ return _input; }
		set{ _input = value; }
	}
	
	public bool Local{
		get{ return _local; }
		set{ _local = value; }
	}
	
	public int State{
		get{ return _state; }
		set{ _state = value; }
	}
	
	public bool Remove{
		get{ return _remove; }
		set{ _remove = value; }
	}
}
