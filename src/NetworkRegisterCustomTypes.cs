/*
 * Converts ten game data types to and from fixed-size byte blocks for Photon's custom-type
 * channel. RegisterGameCustomTypes binds each type to a one-byte code and a pair of callbacks;
 * Photon then calls the serializer when a value of that type is sent and the matching deserializer
 * when that code arrives. Each pair shares one static buffer per type, taken under a lock. The
 * serializer packs fields into that buffer with Protocol.Serialize and copies it to the stream,
 * and the deserializer reads the same byte count back and unpacks the fields in the same order.
 * Booleans travel as 4-byte ints, and vectors travel as consecutive floats.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public class NetworkRegisterCustomTypes {
	#region VAR' S
	/// <summary>
	/// Byte widths used to size every block. Protocol.Serialize writes an int or a float as 4
	/// bytes, and booleans are sent as ints, so boolBytes is also 4 even though a bool has only two
	/// values.
	/// </summary>
	private const int intBytes = 4;
	private const int floatBytes = 4;
	private const int boolBytes = 4;
	/// <summary>
	/// A Vector2 is sent as its x float and then its y float, so 2 × 4 = 8 bytes.
	/// </summary>
	private const int vector2Bytes = 8;
	/// <summary>
	/// A Vector3 is sent as x, y, then z, so 3 × 4 = 12 bytes; only HardIzzyVO uses it.
	/// </summary>
	private const int vector3Bytes = 12;
	/*
	 * 10 INT (ATTACK TYPES) + 2 INT + FLOAT + 3 B (INT) (ACTION STRUCT)
	 */
	private const int lenghActionStruct = (intBytes * 15) + floatBytes;
	/*
	 * 8 INT + 7 FLOAT + 3 B (INT)
	 */
	private const int lenghtAttackConfigurationStruct = (intBytes * 8) + (floatBytes * 7) + (boolBytes * 3);
	/// <summary>
	/// 7 ints (28) + 7 bools (28) + 3 floats (12) + 5 Vector2 (40) = 108 bytes, the exact span
	/// SerializePlayerVO fills.
	/// </summary>
	private const int NormalPlayerVOLenght = (intBytes * 7) + (boolBytes * 7) + (floatBytes * 3) + (vector2Bytes * 5);
	/// <summary>
	/// 2 ints (8) + 9 floats (36) + 4 bools (16) + 3 Vector2 (24) = 84 bytes.
	/// </summary>
	private const int SrRobertoVOLenght = (intBytes * 2) + (floatBytes * 9) + (boolBytes * 4) + (vector2Bytes * 3);
    /// <summary>
    /// 5 ints (20) + 9 floats (36) + 4 bools (16) + 3 Vector2 (24) = 96 bytes.
    /// </summary>
    private const int BossVOLenght = (intBytes * 5) + (floatBytes * 9) + (boolBytes * 4) + (vector2Bytes * 3);
    /// <summary>
    /// 3 ints (12) + 4 floats (16) + 3 Vector2 (24) + 5 Vector3 (60) = 112 bytes.
    /// </summary>
    private const int HardIzzyVOLenght = (intBytes * 3) + (floatBytes * 4) + (vector2Bytes * 3) + (vector3Bytes * 5);
	/// <summary>
	/// 5 ints (20) + 1 float (4) + 2 bools (8) = 32 bytes, the smallest block here.
	/// </summary>
	private const int BigBossVOLenght = (intBytes * 5) + floatBytes + boolBytes + boolBytes;
	/// <summary>
	/// 2 ints (8) + 8 floats (32) + 5 bools (20) + 3 Vector2 (24) = 84 bytes.
	/// </summary>
	private const int JujurandirVOLenght= (intBytes * 2) + (floatBytes * 8) + (boolBytes * 5) + (vector2Bytes * 3);
	/// <summary>
	/// 6 ints (24) + 9 floats (36) + 4 bools (16) + 3 Vector2 (24) = 100 bytes; this is the count
	/// written to the stream and read back.
	/// </summary>
	private const int CyberBrunoVOLenght = (intBytes * 6) + (floatBytes * 9) + (boolBytes * 4) + (vector2Bytes * 3);
    /// <summary>
    /// 3 ints (12) + 10 floats (40) + 8 bools (32) + 3 Vector2 (24) = 108 bytes. Ints and floats
    /// are both 4 bytes, so the total stays the same however the 4-byte slots split between the
    /// two.
    /// </summary>
    private const int EspirroVOLenght = (intBytes * 3) + (floatBytes * 10) + (boolBytes * 8) + (vector2Bytes * 3);

	#endregion
	#region REGISTER CONSTRUCTOR AND METHOD'S

	/// <summary>
	/// One scratch buffer per type, allocated once and reused by every call for that type. Its
	/// array is also the lock object, so the serializer and deserializer of one type wait for each
	/// other, while different types never block one another. Bytes left from an earlier message
	/// stay in the array until they are overwritten.
	/// </summary>
	public static readonly byte[] memActionStruct = new byte[lenghActionStruct];
	public static readonly byte[] memAttackConfigStruct = new byte[lenghtAttackConfigurationStruct];
	public static readonly byte[] memPlayerVO = new byte[NormalPlayerVOLenght];
	public static readonly byte[] memSrRobertoVO = new byte[SrRobertoVOLenght];
	public static readonly byte[] memBossVO = new byte[BossVOLenght];
	public static readonly byte[] memHardIzzyVO = new byte[HardIzzyVOLenght];
    public static readonly byte[] memBigBossVO = new byte[BigBossVOLenght];
	public static readonly byte[] memJujurandirVO = new byte[JujurandirVOLenght];
	public static readonly byte[] memCyberBrunoVO = new byte[CyberBrunoVOLenght];
    public static readonly byte[] memEspirroVO = new byte[EspirroVOLenght];

	/// <summary>
	/// Must run before any of these types is sent or received. Photon identifies each type only by
	/// its byte code, so every peer in a room has to register the same type under the same code.
	/// Otherwise a receiver decodes the bytes with the wrong deserializer or cannot decode them at
	/// all.
	/// </summary>
	public static void RegisterGameCustomTypes()
	{
		// Codes 65 through 74 are consecutive and one per type. Changing a code, or the field
		// order inside a callback, breaks communication with any peer that still uses the old
		// layout.
		PhotonPeer.RegisterType(typeof(ActionStruct), 65, SerializeActionStruct, DeserializeActionStruct);
		PhotonPeer.RegisterType(typeof(AttackConfigurations), 66, SerializelenghtAttackConfigurationStruct, DeserializeAttackConfigurationStruct);
		PhotonPeer.RegisterType(typeof(NormalPlayerVO), 67, SerializePlayerVO, DeserializePlayerVO);
		PhotonPeer.RegisterType(typeof(SrRobertoVO), 68, SerializeSrRobertoVO, DeserializeSrRobertoVO);
		PhotonPeer.RegisterType(typeof(BossVO), 69, SerializeBossVO, DeserializeBossVO);
		PhotonPeer.RegisterType(typeof(HardIzzyVO), 70, SerializeHardIzzyVO, DeserializeHardIzzyVO);
		PhotonPeer.RegisterType(typeof(BigBossVO), 71, SerializeBigBossVO, DeserializeBigBossVO);
		PhotonPeer.RegisterType(typeof(JujurandirVO), 72, SerializeJujurandirVO, DeserializeJujurandirVO);
		PhotonPeer.RegisterType(typeof(CyberBrunoVO), 73, SerializeCyberBrunoVO, DeserializeCyberBrunoVO);
		PhotonPeer.RegisterType(typeof(EspirroVO), 74, SerializeEspirroVO, DeserializeEspirroVO);
    }

	#region ACTION STRUCT STREAM CALL BACK'S
	//ORDER OF SERIALIZATION, SEND BY ORDER, RECEIVE BY ORDER
	private static short SerializeActionStruct(StreamBuffer outStream, object customobject)
	{
        // The cast throws InvalidCastException if Photon passes an object of another type;
        // registration ties this callback to ActionStruct only.
        ActionStruct _actionStruct = (ActionStruct)customobject;
        int index = 0;

        // Everything that touches memActionStruct stays inside this lock, from the first write to
        // the copy into outStream, so a concurrent deserialize cannot overwrite the buffer halfway
        // through.
        lock (memActionStruct)
        {
            byte[] bytes = memActionStruct;
            
            // The wire format always carries exactly ten attack slots. A shorter list is padded
            // with NONE, and the padding is appended to the object's own list, so the sender's
            // list holds at least ten entries after this call. For example, a list of 3 attacks
            // gains 7 NONE entries.
            while (_actionStruct.list_attackTypes.Count < 10)
	        {
                _actionStruct.list_attackTypes.Add(AttackInfo.ATTACK_TYPE.NONE);
	        }
            // Writes the first 10 slots at 4 bytes each, filling bytes 0–39, so i_action starts at
            // byte 40; entries past the tenth are not sent.
            for (int i = 0; i < 10; i++)
            {
                Protocol.Serialize((int)_actionStruct.list_attackTypes[i], bytes, ref index);
            }

            // Byte offsets in the 64-byte block: i_action 40–43, i_randomNumber 44–47,
            // f_timeToCallNextAction 48–51, then the three flags at 52, 56 and 60.
            Protocol.Serialize(_actionStruct.i_action, bytes, ref index);
            Protocol.Serialize(_actionStruct.i_randomNumber, bytes, ref index);

            Protocol.Serialize(_actionStruct.f_timeToCallNextAction, bytes, ref index);
            // A bool is encoded as the int 1 or 0 and takes a full 4-byte slot, which is why the
            // struct length counts these flags as ints.
            Protocol.Serialize(_actionStruct.b_clear ? 1 : 0, bytes, ref index);
            Protocol.Serialize(_actionStruct.b_side ? 1 : 0, bytes, ref index);
            Protocol.Serialize(_actionStruct.b_lastHitBoss ? 1 : 0, bytes, ref index);

            // The full fixed length is copied, not the running index. The two are equal here: 15 ×
            // 4 + 4 = 64 bytes written.
            outStream.Write(bytes, 0, lenghActionStruct);
        }
        // Photon takes the returned short as the number of bytes this callback wrote, so it must
        // equal the count passed to Write above.
        return lenghActionStruct;
	}

	/// <summary>
	/// Mirror of SerializeActionStruct. It reads the same 64 bytes and unpacks them in exactly the
	/// same order. The length argument is not consulted, because the block size is fixed.
	/// </summary>
	private static object DeserializeActionStruct(StreamBuffer inStream, short length)
	{
		ActionStruct newActionStruct = new ActionStruct();
		lock (memActionStruct)
		{
            // Pulls the whole block into the shared buffer first, and then every Deserialize call
            // below walks it through index, which advances by 4 bytes each time.
            inStream.Read(memActionStruct, 0, lenghActionStruct);
            int index = 0;
            for (int i = 0; i < 10; i++)
            {
                int number;
                Protocol.Deserialize(out number, memActionStruct, ref index);
                AttackInfo.ATTACK_TYPE type = (AttackInfo.ATTACK_TYPE)number;

                // NONE slots are dropped, so the received list holds only real attacks. A sender
                // list of 3 attacks padded to 10 arrives with 3 entries. A NONE placed between
                // real attacks is dropped too, which closes the gap.
                if (type != AttackInfo.ATTACK_TYPE.NONE) {
                    newActionStruct.list_attackTypes.Add(type);
                }
            }
			// These fields start at byte 40 because all ten slots are always consumed above,
			// including the skipped NONE ones.
			Protocol.Deserialize(out newActionStruct.i_action, memActionStruct, ref index);
			Protocol.Deserialize(out newActionStruct.i_randomNumber, memActionStruct, ref index);
			Protocol.Deserialize(out newActionStruct.f_timeToCallNextAction, memActionStruct, ref index);
            // The flags are decoded with == 1, so only the exact value 1 becomes true. The
            // serializer writes only 0 or 1, so this matches its encoding.
            int binary = 0;
            Protocol.Deserialize(out binary, memActionStruct, ref index);
            newActionStruct.b_clear = binary == 1 ? true : false;
            Protocol.Deserialize(out binary, memActionStruct, ref index);
            newActionStruct.b_side = binary == 1 ? true : false;
            Protocol.Deserialize(out binary, memActionStruct, ref index);
            newActionStruct.b_lastHitBoss = binary == 1 ? true : false;
        }
        return newActionStruct;
	}
	#endregion

	#region ATTACK CONFIGURATIONS STREAM CALL BACK'S

	/// <summary>
	/// Packs an AttackConfigurations into 72 bytes: 8 ints at 0–31, 7 floats at 32–59 and 3 flags
	/// at 60–71. The order below is the contract that DeserializeAttackConfigurationStruct reads
	/// back.
	/// </summary>
	private static short SerializelenghtAttackConfigurationStruct(StreamBuffer outStream, object customobject)
	{
		AttackConfigurations _attackConfigurationStruct = (AttackConfigurations)customobject;
		int index = 0;

		// The lock is held for the whole pack-and-write sequence, for the same reason as in
		// SerializeActionStruct: the buffer is shared with the matching deserializer.
		lock (memAttackConfigStruct)
		{
			byte[] bytes = memAttackConfigStruct;
			
			// Enums are sent as their underlying int values. Reordering or renumbering an enum's
			// members changes what the receiver decodes.
			Protocol.Serialize((int)_attackConfigurationStruct.enum_effect, bytes, ref index);
			Protocol.Serialize((int)_attackConfigurationStruct.enum_hitSpark, bytes, ref index);

			// Each of the three audio setups contributes an (enum_type, i_sfxIndex) pair, in the
			// order hit, miss, voice, for bytes 8 to 31.
			Protocol.Serialize((int)_attackConfigurationStruct.audioS_hit.enum_type, bytes, ref index);
			Protocol.Serialize(_attackConfigurationStruct.audioS_hit.i_sfxIndex, bytes, ref index);

			Protocol.Serialize((int)_attackConfigurationStruct.audioS_miss.enum_type, bytes, ref index);
			Protocol.Serialize(_attackConfigurationStruct.audioS_miss.i_sfxIndex, bytes, ref index);

			Protocol.Serialize((int)_attackConfigurationStruct.audioS_voice.enum_type, bytes, ref index);
			Protocol.Serialize(_attackConfigurationStruct.audioS_voice.i_sfxIndex, bytes, ref index);

			// The seven floats follow the eight ints at byte 32: damage, stun and recovery time,
			// then the four enemy movement values.
			Protocol.Serialize(_attackConfigurationStruct.f_damage, bytes, ref index);
			Protocol.Serialize(_attackConfigurationStruct.f_stun, bytes, ref index);
			Protocol.Serialize(_attackConfigurationStruct.f_timeToRecoveryFromDamage, bytes, ref index);

			Protocol.Serialize(_attackConfigurationStruct.f_enemyHorizontalSpeed, bytes, ref index);
			Protocol.Serialize(_attackConfigurationStruct.f_enemyHorizontalMinSpeed, bytes, ref index);
			Protocol.Serialize(_attackConfigurationStruct.f_enemyHorizontalDrag, bytes, ref index);
			Protocol.Serialize(_attackConfigurationStruct.f_enemyVerticalSpeed, bytes, ref index);

			// The three flags fill bytes 60–71 as 4-byte ints of 1 or 0.
			Protocol.Serialize(_attackConfigurationStruct.b_shakeCam ? 1 : 0, bytes, ref index);
			Protocol.Serialize(_attackConfigurationStruct.b_stunAirDamage ? 1 : 0, bytes, ref index);
			Protocol.Serialize(_attackConfigurationStruct.b_forceStun ? 1 : 0, bytes, ref index);

			// 72 bytes are written. This is the span filled above: 32 + 28 + 12.
			outStream.Write(bytes, 0, lenghtAttackConfigurationStruct);
		}
		return lenghtAttackConfigurationStruct;
	}

	/// <summary>
	/// Rebuilds an AttackConfigurations from the 72-byte block in the same order it was packed. The
	/// length argument is ignored.
	/// </summary>
	private static object DeserializeAttackConfigurationStruct(StreamBuffer inStream, short length)
	{
		AttackConfigurations newAttackConfigurations = new AttackConfigurations();
		// The three audio setups are assigned before the block is read, so their enum_type and
		// i_sfxIndex fields have an object to receive the values decoded below.
		newAttackConfigurations.audioS_hit = new AttackAudioSetup();
		newAttackConfigurations.audioS_miss = new AttackAudioSetup();
		newAttackConfigurations.audioS_voice = new AttackAudioSetup();

		lock (memAttackConfigStruct)
		{
			// Fills the shared buffer with the next 72 bytes of the stream, and then parsing
			// proceeds from offset 0.
			inStream.Read(memAttackConfigStruct, 0, lenghtAttackConfigurationStruct);
			int index = 0;

			// One int temporary serves all eight int slots. Each value is cast to the right enum
			// type, or stored as a plain int for the sfx indices.
			int enumType = 0;
			Protocol.Deserialize(out enumType, memAttackConfigStruct, ref index);
			newAttackConfigurations.enum_effect = (AttackInfo.ATTACK_EFFECT)enumType;
			Protocol.Deserialize(out enumType, memAttackConfigStruct, ref index);
			newAttackConfigurations.enum_hitSpark = (AttackInfo.HIT_SPARK_COLOR)enumType;

			Protocol.Deserialize(out enumType, memAttackConfigStruct, ref index);
			newAttackConfigurations.audioS_hit.enum_type = (AudioBank.ATTACK_SFX)enumType;
			Protocol.Deserialize(out enumType, memAttackConfigStruct, ref index);
			newAttackConfigurations.audioS_hit.i_sfxIndex = enumType;

			Protocol.Deserialize(out enumType, memAttackConfigStruct, ref index);
			newAttackConfigurations.audioS_miss.enum_type = (AudioBank.ATTACK_SFX)enumType;
			Protocol.Deserialize(out enumType, memAttackConfigStruct, ref index);
			newAttackConfigurations.audioS_miss.i_sfxIndex = enumType;

			Protocol.Deserialize(out enumType, memAttackConfigStruct, ref index);
			newAttackConfigurations.audioS_voice.enum_type = (AudioBank.ATTACK_SFX)enumType;
			Protocol.Deserialize(out enumType, memAttackConfigStruct, ref index);
			newAttackConfigurations.audioS_voice.i_sfxIndex = enumType;

			// The floats deserialize straight into the object's fields through out, starting at
			// offset 32.
			Protocol.Deserialize(out newAttackConfigurations.f_damage, memAttackConfigStruct, ref index);
			Protocol.Deserialize(out newAttackConfigurations.f_stun, memAttackConfigStruct, ref index);
			Protocol.Deserialize(out newAttackConfigurations.f_timeToRecoveryFromDamage, memAttackConfigStruct, ref index);

			Protocol.Deserialize(out newAttackConfigurations.f_enemyHorizontalSpeed, memAttackConfigStruct, ref index);
			Protocol.Deserialize(out newAttackConfigurations.f_enemyHorizontalMinSpeed, memAttackConfigStruct, ref index);
			Protocol.Deserialize(out newAttackConfigurations.f_enemyHorizontalDrag, memAttackConfigStruct, ref index);
			Protocol.Deserialize(out newAttackConfigurations.f_enemyVerticalSpeed, memAttackConfigStruct, ref index);
				
			// As in the action struct, the flags count as true only when they equal exactly 1.
			int binary = 0;
			Protocol.Deserialize(out binary, memAttackConfigStruct, ref index);
			newAttackConfigurations.b_shakeCam = binary == 1 ? true : false;
			Protocol.Deserialize(out binary, memAttackConfigStruct, ref index);
			newAttackConfigurations.b_stunAirDamage = binary == 1 ? true : false;
			Protocol.Deserialize(out binary, memAttackConfigStruct, ref index);
			newAttackConfigurations.b_forceStun = binary == 1 ? true : false;
		}
		return newAttackConfigurations;
	}
	#endregion
	#region PLAYER VO CALLBACK'S
	//ORDER OF SERIALIZATION, SEND BY ORDER, RECEIVE BY ORDER
	public static short SerializePlayerVO(StreamBuffer outStream, object customObject)
	{
		// The block is 108 bytes: ints at 0–27, floats at 28–39, flags at 40–67 and the five
		// Vector2 values at 68–107.
		NormalPlayerVO _playerVO = (NormalPlayerVO)customObject;
		int index = 0;
		lock (memPlayerVO)
		{
			byte[] bytes = memPlayerVO;
			// i_playerState goes first. Each receiver reads it from offset 0, so any field
			// inserted ahead of it shifts every later offset.
			Protocol.Serialize(_playerVO.i_playerState, bytes, ref index);

			Protocol.Serialize(_playerVO.i_blitzPunchLevel, bytes, ref index);
			Protocol.Serialize(_playerVO.i_blitzKickLevel, bytes, ref index);

			Protocol.Serialize(_playerVO.i_comboPunchLevel, bytes, ref index);
			Protocol.Serialize(_playerVO.i_comboKickLevel, bytes, ref index);
            
			Protocol.Serialize(_playerVO.i_hitCount, bytes, ref index);
			Protocol.Serialize(_playerVO.i_points, bytes, ref index);

			Protocol.Serialize(_playerVO.f_currentLife, bytes, ref index);
			Protocol.Serialize(_playerVO.f_currentStun, bytes, ref index);
			Protocol.Serialize(_playerVO.f_currentSpecial, bytes, ref index);

			// Seven flags are written through one reused int as 1 or 0, in the order inRun, inAir,
			// moveInput, right, walkBack, friendlyFire, waitingBox.
			int binary = _playerVO.b_inRun ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _playerVO.b_inAir ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _playerVO.b_moveInput ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _playerVO.b_right ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _playerVO.b_walkBack ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _playerVO.b_friendlyFire ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _playerVO.b_waitingBox ? 1 : 0;
            Protocol.Serialize(binary, bytes, ref index);

            // Each Vector2 is split into x and then y. In order: walkingSpeed 68–75, runningSpeed
            // 76–83, position 84–91, currentSpeed 92–99, groundReference 100–107.
            Vector2 vector2 = _playerVO.v2_walkingSpeed;
            Protocol.Serialize(vector2.x, bytes, ref index);
            Protocol.Serialize(vector2.y, bytes, ref index);

            vector2 = _playerVO.v2_runningSpeed;
            Protocol.Serialize(vector2.x, bytes, ref index);
            Protocol.Serialize(vector2.y, bytes, ref index);

            vector2 = _playerVO.v2_position;
            Protocol.Serialize(vector2.x, bytes, ref index);
            Protocol.Serialize(vector2.y, bytes, ref index);

            vector2 = _playerVO.v2_currentSpeed;
            Protocol.Serialize(vector2.x, bytes, ref index);
            Protocol.Serialize(vector2.y, bytes, ref index);

            vector2 = _playerVO.v2_groundReference;
            Protocol.Serialize(vector2.x, bytes, ref index);
            Protocol.Serialize(vector2.y, bytes, ref index);

			// Copies the full 108 bytes, which the fields above fill completely.
			outStream.Write(bytes, 0, NormalPlayerVOLenght);
		}
		return NormalPlayerVOLenght;
	}

	/// <summary>
	/// Mirror of SerializePlayerVO. It reads 108 bytes and unpacks the fields in the order they
	/// were written.
	/// </summary>
	private static object DeserializePlayerVO(StreamBuffer inStream, short length)
	{
		NormalPlayerVO newPlayerVO = new NormalPlayerVO();
		lock(memPlayerVO)
		{
			// Reads the block into the shared buffer inside the lock, so a concurrent
			// SerializePlayerVO cannot change the bytes while they are parsed.
			inStream.Read(memPlayerVO, 0, NormalPlayerVOLenght);
			int index = 0;

            Protocol.Deserialize(out newPlayerVO.i_playerState, memPlayerVO, ref index);
            Protocol.Deserialize(out newPlayerVO.i_blitzPunchLevel, memPlayerVO, ref index);
            Protocol.Deserialize(out newPlayerVO.i_blitzKickLevel, memPlayerVO, ref index);
            Protocol.Deserialize(out newPlayerVO.i_comboPunchLevel, memPlayerVO, ref index);
            Protocol.Deserialize(out newPlayerVO.i_comboKickLevel, memPlayerVO, ref index);
            Protocol.Deserialize(out newPlayerVO.i_hitCount, memPlayerVO, ref index);
            Protocol.Deserialize(out newPlayerVO.i_points, memPlayerVO, ref index);
            Protocol.Deserialize(out newPlayerVO.f_currentLife, memPlayerVO, ref index);
            Protocol.Deserialize(out newPlayerVO.f_currentStun, memPlayerVO, ref index);
            Protocol.Deserialize(out newPlayerVO.f_currentSpecial, memPlayerVO, ref index);

			// Unlike the action and attack structs, the player flags decode with > 0, so any
			// positive int counts as true and zero or a negative value counts as false.
			int binary = 0;
			Protocol.Deserialize(out binary, memPlayerVO, ref index);
			newPlayerVO.b_inRun = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memPlayerVO, ref index);
			newPlayerVO.b_inAir = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memPlayerVO, ref index);
			newPlayerVO.b_moveInput = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memPlayerVO, ref index);
			newPlayerVO.b_right = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memPlayerVO, ref index);
			newPlayerVO.b_walkBack = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memPlayerVO, ref index);
			newPlayerVO.b_friendlyFire = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memPlayerVO, ref index);
			newPlayerVO.b_waitingBox = binary > 0 ? true : false;

            // One local Vector2 is reused for all five vectors. Vector2 is a Unity struct, so each
            // assignment to a field stores its own copy, and overwriting x and y afterwards does
            // not change fields already set.
            Vector2 vector2 = Vector2.zero;
            Protocol.Deserialize(out vector2.x, memPlayerVO, ref index);
            Protocol.Deserialize(out vector2.y, memPlayerVO, ref index);
            // The components are read through out into the local's x and y first, and then the
            // whole vector is stored, because a struct field reached through the object cannot be
            // partly assigned this way if it is a property.
            newPlayerVO.v2_walkingSpeed = vector2;

            Protocol.Deserialize(out vector2.x, memPlayerVO, ref index);
            Protocol.Deserialize(out vector2.y, memPlayerVO, ref index);
            newPlayerVO.v2_runningSpeed = vector2;

            Protocol.Deserialize(out vector2.x, memPlayerVO, ref index);
            Protocol.Deserialize(out vector2.y, memPlayerVO, ref index);
            newPlayerVO.v2_position = vector2;

            Protocol.Deserialize(out vector2.x, memPlayerVO, ref index);
            Protocol.Deserialize(out vector2.y, memPlayerVO, ref index);
            newPlayerVO.v2_currentSpeed = vector2;

            Protocol.Deserialize(out vector2.x, memPlayerVO, ref index);
            Protocol.Deserialize(out vector2.y, memPlayerVO, ref index);
            newPlayerVO.v2_groundReference = vector2;
		}
		return newPlayerVO;
	}
	#endregion

	#region SR ROBERTO VO CALLBACK'S
	//ORDER OF SERIALIZATION, SEND BY ORDER, RECEIVE BY ORDER
	public static short SerializeSrRobertoVO(StreamBuffer outStream, object customObject)
	{
		// The 84-byte layout: 2 ints at 0–7, 9 floats at 8–43, 4 flags at 44–59 and 3 Vector2
		// values at 60–83.
		SrRobertoVO _srRobertoVO = (SrRobertoVO)customObject;
		int index = 0;
		
		lock(memSrRobertoVO)
		{
			byte[] bytes = memSrRobertoVO;
			// The state and the current action are the only ints, and everything after them is
			// timing, flags or movement.
			Protocol.Serialize(_srRobertoVO.i_playerState, bytes, ref index);
			Protocol.Serialize(_srRobertoVO.i_currentAction, bytes, ref index);

			Protocol.Serialize(_srRobertoVO.f_currentLife, bytes, ref index);
			Protocol.Serialize(_srRobertoVO.f_currentTimeToAuthorizeCombo, bytes, ref index);
			Protocol.Serialize(_srRobertoVO.f_currentTimeToAuthorizeAirKick, bytes, ref index);
			Protocol.Serialize(_srRobertoVO.f_currentTimeToAuthorizeBlitz, bytes, ref index);
			Protocol.Serialize(_srRobertoVO.f_currentTimeToAuthorizeKick, bytes, ref index);
			Protocol.Serialize(_srRobertoVO.f_currentTimeToAuthorizeGlitchCombo, bytes, ref index);
			Protocol.Serialize(_srRobertoVO.f_currentTimeToRecoveryFromJumpKick, bytes, ref index);
			Protocol.Serialize(_srRobertoVO.f_currentTimeToRecoveryFromGlitch, bytes, ref index);
			Protocol.Serialize(_srRobertoVO.f_currentTimeToRecoveryFromDamage, bytes, ref index);

			// The four flags are written in the order walkBack, right, inAir, moveInput;
			// DeserializeSrRobertoVO reads them back in that same order.
			int binary = _srRobertoVO.b_walkBack ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _srRobertoVO.b_right ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _srRobertoVO.b_inAir ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _srRobertoVO.b_moveInput ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);

			// The vectors are position 60–67, currentSpeed 68–75 and groundReference 76–83.
			Vector2 vector2 = _srRobertoVO.v2_position;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);

			vector2 = _srRobertoVO.v2_currentSpeed;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);

			vector2 = _srRobertoVO.v2_groundReference;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);

			// Writes the full 84 bytes; the running index ends at the same value.
			outStream.Write(bytes, 0, SrRobertoVOLenght);
		}
		return SrRobertoVOLenght;
	}

	/// <summary>
	/// Reads the 84-byte block and unpacks it in serialization order. The length argument is
	/// ignored.
	/// </summary>
	private static object DeserializeSrRobertoVO(StreamBuffer inStream, short length)
	{
		SrRobertoVO newSrRobertoVO = new SrRobertoVO();
		lock(memSrRobertoVO)
		{
			// All parsing happens on the shared buffer while the lock is held, just as in the
			// serializer.
			inStream.Read(memSrRobertoVO, 0, SrRobertoVOLenght);
			int index = 0;
			
			Protocol.Deserialize(out newSrRobertoVO.i_playerState, memSrRobertoVO, ref index);
			Protocol.Deserialize(out newSrRobertoVO.i_currentAction, memSrRobertoVO, ref index);

			Protocol.Deserialize(out newSrRobertoVO.f_currentLife, memSrRobertoVO, ref index);
			Protocol.Deserialize(out newSrRobertoVO.f_currentTimeToAuthorizeCombo, memSrRobertoVO, ref index);
			Protocol.Deserialize(out newSrRobertoVO.f_currentTimeToAuthorizeAirKick, memSrRobertoVO, ref index);
			Protocol.Deserialize(out newSrRobertoVO.f_currentTimeToAuthorizeBlitz, memSrRobertoVO, ref index);
			Protocol.Deserialize(out newSrRobertoVO.f_currentTimeToAuthorizeKick, memSrRobertoVO, ref index);
			Protocol.Deserialize(out newSrRobertoVO.f_currentTimeToAuthorizeGlitchCombo, memSrRobertoVO, ref index);
			Protocol.Deserialize(out newSrRobertoVO.f_currentTimeToRecoveryFromJumpKick, memSrRobertoVO, ref index);
			Protocol.Deserialize(out newSrRobertoVO.f_currentTimeToRecoveryFromGlitch, memSrRobertoVO, ref index);
			Protocol.Deserialize(out newSrRobertoVO.f_currentTimeToRecoveryFromDamage, memSrRobertoVO, ref index);

			// The flags decode with > 0, matching the 1 or 0 written by SerializeSrRobertoVO.
			int binary = 0;
			Protocol.Deserialize(out binary, memSrRobertoVO, ref index);
			newSrRobertoVO.b_walkBack = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memSrRobertoVO, ref index);
			newSrRobertoVO.b_right = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memSrRobertoVO, ref index);
			newSrRobertoVO.b_inAir = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memSrRobertoVO, ref index);
			newSrRobertoVO.b_moveInput = binary > 0 ? true : false;

			// The vector local is reused, and each field receives its own copy of the struct.
			Vector2 vector2 = Vector2.zero;
			Protocol.Deserialize(out vector2.x, memSrRobertoVO, ref index);
			Protocol.Deserialize(out vector2.y, memSrRobertoVO, ref index);
			newSrRobertoVO.v2_position = vector2;

			Protocol.Deserialize(out vector2.x, memSrRobertoVO, ref index);
			Protocol.Deserialize(out vector2.y, memSrRobertoVO, ref index);
			newSrRobertoVO.v2_currentSpeed = vector2;

			Protocol.Deserialize(out vector2.x, memSrRobertoVO, ref index);
			Protocol.Deserialize(out vector2.y, memSrRobertoVO, ref index);
			newSrRobertoVO.v2_groundReference = vector2;
		}
		return newSrRobertoVO;
	}
	#endregion

	#region BOSS VO CALLBACK'S
	//ORDER OF SERIALIZATION, SEND BY ORDER, RECEIVE BY ORDER
    public static short SerializeBossVO(StreamBuffer outStream, object customObject)
	{
		// The 96-byte layout: 5 ints at 0–19, 9 floats at 20–55, 4 flags at 56–71 and 3 Vector2
		// values at 72–95.
		BossVO _bossVO = (BossVO)customObject;
		int index = 0;
		
		lock(memBossVO)
		{
			byte[] bytes = memBossVO;
			// State and action come first, followed by three more counters through byte 19.
			Protocol.Serialize(_bossVO.i_playerState, bytes, ref index);
			Protocol.Serialize(_bossVO.i_currentAction, bytes, ref index);

			Protocol.Serialize(_bossVO.i_currentActionsToChange, bytes, ref index);
			Protocol.Serialize(_bossVO.i_currentLifeLaneToCallEnemies, bytes, ref index);
			Protocol.Serialize(_bossVO.i_currentHitsToBlock, bytes, ref index);

			// The nine floats run from byte 20 to byte 55. f_nextLaneForCallEnemies is the last of
			// them, even though it is a lane value.
			Protocol.Serialize(_bossVO.f_currentLife, bytes, ref index);
			Protocol.Serialize(_bossVO.f_currentTimeToAuthorizePunch, bytes, ref index);
			Protocol.Serialize(_bossVO.f_currentTimeToAuthorizePunchInArea, bytes, ref index);
			Protocol.Serialize(_bossVO.f_currentTimeToAuthorizeAirCounterAttack, bytes, ref index);
			Protocol.Serialize(_bossVO.f_currentTimeToAuthorizeAreaAttack, bytes, ref index);
			Protocol.Serialize(_bossVO.f_currentTimeToAuthorizeAxeAttack, bytes, ref index);
			Protocol.Serialize(_bossVO.f_currentTimeToCancelBlock, bytes, ref index);
			Protocol.Serialize(_bossVO.f_currentTimeToRecoveryFromDamage, bytes, ref index);
			Protocol.Serialize(_bossVO.f_nextLaneForCallEnemies, bytes, ref index);

			// The flags take bytes 56–71 in the order walkBack, right, inAir, moveInput.
			int binary = _bossVO.b_walkBack ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _bossVO.b_right ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _bossVO.b_inAir ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _bossVO.b_moveInput ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);

			// The vectors are position 72–79, currentSpeed 80–87 and groundReference 88–95.
			Vector2 vector2 = _bossVO.v2_position;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);

			vector2 = _bossVO.v2_currentSpeed;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);

			vector2 = _bossVO.v2_groundReference;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);

			// Writes all 96 bytes, which is exactly what the fields above fill.
			outStream.Write(bytes, 0, BossVOLenght);
		}
		return BossVOLenght;
	}

	/// <summary>
	/// Inverse of SerializeBossVO. It reads 96 bytes and decodes them in the same order. The length
	/// argument is ignored.
	/// </summary>
	private static object DeserializeBossVO(StreamBuffer inStream, short length)
	{
		BossVO newStruct = new BossVO();
		lock(memBossVO)
		{
			// The read and the whole parse stay under the memBossVO lock.
			inStream.Read(memBossVO, 0, BossVOLenght);
			int index = 0;
			
			// Fields go straight into newStruct through out, and index advances 4 bytes per call.
			Protocol.Deserialize(out newStruct.i_playerState, memBossVO, ref index);
			Protocol.Deserialize(out newStruct.i_currentAction, memBossVO, ref index);

			Protocol.Deserialize(out newStruct.i_currentActionsToChange, memBossVO, ref index);
			Protocol.Deserialize(out newStruct.i_currentLifeLaneToCallEnemies, memBossVO, ref index);
			Protocol.Deserialize(out newStruct.i_currentHitsToBlock, memBossVO, ref index);

			Protocol.Deserialize(out newStruct.f_currentLife, memBossVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToAuthorizePunch, memBossVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToAuthorizePunchInArea, memBossVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToAuthorizeAirCounterAttack, memBossVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToAuthorizeAreaAttack, memBossVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToAuthorizeAxeAttack, memBossVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToCancelBlock, memBossVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToRecoveryFromDamage, memBossVO, ref index);
			Protocol.Deserialize(out newStruct.f_nextLaneForCallEnemies, memBossVO, ref index);

			// The flags decode with > 0, matching the 1 or 0 written by SerializeBossVO.
			int binary = 0;
			Protocol.Deserialize(out binary, memBossVO, ref index);
			newStruct.b_walkBack = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memBossVO, ref index);
			newStruct.b_right = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memBossVO, ref index);
			newStruct.b_inAir = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memBossVO, ref index);
			newStruct.b_moveInput = binary > 0 ? true : false;

			// One reused Vector2 local, with one copy stored per field.
			Vector2 vector2 = Vector2.zero;
			Protocol.Deserialize(out vector2.x, memBossVO, ref index);
			Protocol.Deserialize(out vector2.y, memBossVO, ref index);
			newStruct.v2_position = vector2;

			Protocol.Deserialize(out vector2.x, memBossVO, ref index);
			Protocol.Deserialize(out vector2.y, memBossVO, ref index);
			newStruct.v2_currentSpeed = vector2;

			Protocol.Deserialize(out vector2.x, memBossVO, ref index);
			Protocol.Deserialize(out vector2.y, memBossVO, ref index);
			newStruct.v2_groundReference = vector2;
		}
		return newStruct;
	}
	#endregion

	#region HARD IZZY VO CALLBACK'S
	//ORDER OF SERIALIZATION, SEND BY ORDER, RECEIVE BY ORDER
    public static short SerializeHardIzzyVO(StreamBuffer outStream, object customObject)
	{
		// The 112-byte layout: 3 ints at 0–11, 4 floats at 12–27, 3 Vector2 values at 28–51 and 5
		// Vector3 values at 52–111.
		HardIzzyVO _bossVO = (HardIzzyVO)customObject;
		int index = 0;
		
		lock(memHardIzzyVO)
		{
			byte[] bytes = memHardIzzyVO;
			// This type has no flags at all. The block is only ints, floats and vectors.
			Protocol.Serialize(_bossVO.i_playerState, bytes, ref index);
			Protocol.Serialize(_bossVO.i_currentAction, bytes, ref index);
			Protocol.Serialize(_bossVO.i_currentHitsToStun, bytes, ref index);

			Protocol.Serialize(_bossVO.f_currentLife, bytes, ref index);
			Protocol.Serialize(_bossVO.f_currentBossActionTime, bytes, ref index);
			Protocol.Serialize(_bossVO.f_currentTimeToRecoveryFromStun, bytes, ref index);
			Protocol.Serialize(_bossVO.f_currentTimeToRecoveryFromDamage, bytes, ref index);

			// The Vector2 values are position 28–35, currentSpeed 36–43 and groundReference 44–51.
			Vector2 vector2 = _bossVO.v2_position;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);

			vector2 = _bossVO.v2_currentSpeed;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);

			vector2 = _bossVO.v2_groundReference;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);

			// Each barrel is sent as x, y, z over 12 bytes: barrel1 at 52–63, barrel2 at 64–75 and
			// so on up to barrel5 at 100–111.
			Vector3 vector3 = _bossVO.v3_barrel1;
			Protocol.Serialize(vector3.x, bytes, ref index);
			Protocol.Serialize(vector3.y, bytes, ref index);
			Protocol.Serialize(vector3.z, bytes, ref index);

			vector3 = _bossVO.v3_barrel2;
			Protocol.Serialize(vector3.x, bytes, ref index);
			Protocol.Serialize(vector3.y, bytes, ref index);
			Protocol.Serialize(vector3.z, bytes, ref index);

			vector3 = _bossVO.v3_barrel3;
			Protocol.Serialize(vector3.x, bytes, ref index);
			Protocol.Serialize(vector3.y, bytes, ref index);
			Protocol.Serialize(vector3.z, bytes, ref index);

			vector3 = _bossVO.v3_barrel4;
			Protocol.Serialize(vector3.x, bytes, ref index);
			Protocol.Serialize(vector3.y, bytes, ref index);
			Protocol.Serialize(vector3.z, bytes, ref index);

			vector3 = _bossVO.v3_barrel5;
			Protocol.Serialize(vector3.x, bytes, ref index);
			Protocol.Serialize(vector3.y, bytes, ref index);
			Protocol.Serialize(vector3.z, bytes, ref index);

			// Copies all 112 bytes, which the fields above fill exactly.
			outStream.Write(bytes, 0, HardIzzyVOLenght);
		}
		return HardIzzyVOLenght;
	}

	/// <summary>
	/// Reads the 112-byte block and rebuilds the five barrel vectors and the other fields in
	/// serialization order. The length argument is ignored.
	/// </summary>
	private static object DeserializeHardIzzyVO(StreamBuffer inStream, short length)
	{
		HardIzzyVO newStruct = new HardIzzyVO();
		lock(memHardIzzyVO)
		{
			// Fills the shared buffer from the stream under the lock, before any field is decoded.
			inStream.Read(memHardIzzyVO, 0, HardIzzyVOLenght);
			int index = 0;
			
			Protocol.Deserialize(out newStruct.i_playerState, memHardIzzyVO, ref index);
			Protocol.Deserialize(out newStruct.i_currentAction, memHardIzzyVO, ref index);
			Protocol.Deserialize(out newStruct.i_currentHitsToStun, memHardIzzyVO, ref index);
			
			Protocol.Deserialize(out newStruct.f_currentLife, memHardIzzyVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentBossActionTime, memHardIzzyVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToRecoveryFromStun, memHardIzzyVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToRecoveryFromDamage, memHardIzzyVO, ref index);
			
			Vector2 vector2 = Vector2.zero;
			Protocol.Deserialize(out vector2.x, memHardIzzyVO, ref index);
			Protocol.Deserialize(out vector2.y, memHardIzzyVO, ref index);
			newStruct.v2_position = vector2;
			
			Protocol.Deserialize(out vector2.x, memHardIzzyVO, ref index);
			Protocol.Deserialize(out vector2.y, memHardIzzyVO, ref index);
			newStruct.v2_currentSpeed = vector2;
			
			Protocol.Deserialize(out vector2.x, memHardIzzyVO, ref index);
			Protocol.Deserialize(out vector2.y, memHardIzzyVO, ref index);
			newStruct.v2_groundReference = vector2;
			
			// A separate reused Vector3 local receives the x, y, z of each barrel; each field
			// stores its own copy.
			Vector3 vector3 = Vector3.zero;
			Protocol.Deserialize(out vector3.x, memHardIzzyVO, ref index);
			Protocol.Deserialize(out vector3.y, memHardIzzyVO, ref index);
			Protocol.Deserialize(out vector3.z, memHardIzzyVO, ref index);
			newStruct.v3_barrel1 = vector3;
			
			Protocol.Deserialize(out vector3.x, memHardIzzyVO, ref index);
			Protocol.Deserialize(out vector3.y, memHardIzzyVO, ref index);
			Protocol.Deserialize(out vector3.z, memHardIzzyVO, ref index);
			newStruct.v3_barrel2 = vector3;
			
			Protocol.Deserialize(out vector3.x, memHardIzzyVO, ref index);
			Protocol.Deserialize(out vector3.y, memHardIzzyVO, ref index);
			Protocol.Deserialize(out vector3.z, memHardIzzyVO, ref index);
			newStruct.v3_barrel3 = vector3;
			
			Protocol.Deserialize(out vector3.x, memHardIzzyVO, ref index);
			Protocol.Deserialize(out vector3.y, memHardIzzyVO, ref index);
			Protocol.Deserialize(out vector3.z, memHardIzzyVO, ref index);
			newStruct.v3_barrel4 = vector3;
			
			Protocol.Deserialize(out vector3.x, memHardIzzyVO, ref index);
			Protocol.Deserialize(out vector3.y, memHardIzzyVO, ref index);
			Protocol.Deserialize(out vector3.z, memHardIzzyVO, ref index);
			newStruct.v3_barrel5 = vector3;
		}
		return newStruct;
	}
	#endregion

	#region BIG BOSS VO CALLBACK'S
	//ORDER OF SERIALIZATION, SEND BY ORDER, RECEIVE BY ORDER
	public static short SerializeBigBossVO(StreamBuffer outStream, object customObject)
	{
		// The 32-byte layout: 5 ints at 0–19, f_currentLife at 20–23, then the two flags at 24–31.
		BigBossVO _bigBossVO = (BigBossVO)customObject;
		int index = 0;
		
		lock(memBigBossVO)
		{
			byte[] bytes = memBigBossVO;
			// The five ints are state, action and three selection counters, in this fixed order.
			Protocol.Serialize(_bigBossVO.i_playerState, bytes, ref index);
			Protocol.Serialize(_bigBossVO.i_currentAction, bytes, ref index);
			Protocol.Serialize(_bigBossVO.i_jokenpoAction, bytes, ref index);
			Protocol.Serialize(_bigBossVO.i_spiritualHandsToCreate, bytes, ref index);
			Protocol.Serialize(_bigBossVO.i_specialSelected, bytes, ref index);

			// The only float in this block, at bytes 20–23.
			Protocol.Serialize(_bigBossVO.f_currentLife, bytes, ref index);

			// b_goToLeft goes at 24 and b_goToRight at 28, each as 1 or 0.
			int binary = _bigBossVO.b_goToLeft ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _bigBossVO.b_goToRight ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);

			// Writes 32 bytes, which the eight 4-byte slots above fill exactly.
			outStream.Write(bytes, 0, BigBossVOLenght);
		}
		return BigBossVOLenght;
	}
	
	/// <summary>
	/// Decodes the 32-byte block in the order SerializeBigBossVO wrote it. The length argument is
	/// ignored.
	/// </summary>
	private static object DeserializeBigBossVO(StreamBuffer inStream, short length)
	{
		BigBossVO newStruct = new BigBossVO();
		lock(memBigBossVO)
		{
			// Reads exactly BigBossVOLenght bytes into the shared buffer under its lock.
			inStream.Read(memBigBossVO, 0, BigBossVOLenght);
			int index = 0;
			
			Protocol.Deserialize(out newStruct.i_playerState, memBigBossVO, ref index);
			Protocol.Deserialize(out newStruct.i_currentAction, memBigBossVO, ref index);
			Protocol.Deserialize(out newStruct.i_jokenpoAction, memBigBossVO, ref index);
			Protocol.Deserialize(out newStruct.i_spiritualHandsToCreate, memBigBossVO, ref index);
			Protocol.Deserialize(out newStruct.i_specialSelected, memBigBossVO, ref index);

			Protocol.Deserialize(out newStruct.f_currentLife, memBigBossVO, ref index);

			// The two flags decode with > 0.
			int binary = 0;
			Protocol.Deserialize(out binary, memBigBossVO, ref index);
			newStruct.b_goToLeft = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memBigBossVO, ref index);
			newStruct.b_goToRight = binary > 0 ? true : false;
		}
		return newStruct;
	}
	#endregion

	#region JUJURANDIR VO CALLBACK'S
	//ORDER OF SERIALIZATION, SEND BY ORDER, RECEIVE BY ORDER
	public static short SerializeJujurandirVO(StreamBuffer outStream, object customObject)
	{
		// The 84-byte layout: 2 ints at 0–7, 8 floats at 8–39, 5 flags at 40–59 and 3 Vector2
		// values at 60–83.
		JujurandirVO _jujurandirVO = (JujurandirVO)customObject;
		int index = 0;
		
		lock(memJujurandirVO)
		{
			byte[] bytes = memJujurandirVO;
			// f_currentLife follows the two ints directly, so it sits at byte 8.
			Protocol.Serialize(_jujurandirVO.i_playerState, bytes, ref index);
			Protocol.Serialize(_jujurandirVO.i_currentAction, bytes, ref index);
			Protocol.Serialize(_jujurandirVO.f_currentLife, bytes, ref index);
			
			Protocol.Serialize(_jujurandirVO.f_currentTimeToRecoveryFromStun, bytes, ref index);
			Protocol.Serialize(_jujurandirVO.f_currentTimeToRecoveryFromDamage, bytes, ref index);
			
			Protocol.Serialize(_jujurandirVO.f_currentTimeToAuthorizeWarCry, bytes, ref index);
			Protocol.Serialize(_jujurandirVO.f_currentTimeToAuthorizeRodAttack, bytes, ref index);
			Protocol.Serialize(_jujurandirVO.f_currentTimeToAuthorizeTreeAttack, bytes, ref index);
			Protocol.Serialize(_jujurandirVO.f_currentAimingTime, bytes, ref index);
			Protocol.Serialize(_jujurandirVO.f_currentExhaustedTime, bytes, ref index);

			// Five flags, with b_cyclonicOrientationIsRight first at byte 40, followed by the four
			// movement flags that the other boss types also carry.
			int binary = _jujurandirVO.b_cyclonicOrientationIsRight ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _jujurandirVO.b_walkBack ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _jujurandirVO.b_right ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _jujurandirVO.b_inAir ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _jujurandirVO.b_moveInput ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			
			// The vectors are position 60–67, currentSpeed 68–75 and groundReference 76–83.
			Vector2 vector2 = _jujurandirVO.v2_position;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);
			
			vector2 = _jujurandirVO.v2_currentSpeed;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);
			
			vector2 = _jujurandirVO.v2_groundReference;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);
			
			// Writes the full 84 bytes that the fields above fill.
			outStream.Write(bytes, 0, JujurandirVOLenght);
		}
		return JujurandirVOLenght;
	}
	
	/// <summary>
	/// Mirror of SerializeJujurandirVO. It reads 84 bytes and unpacks them in the same order. The
	/// length argument is ignored.
	/// </summary>
	private static object DeserializeJujurandirVO(StreamBuffer inStream, short length)
	{
		JujurandirVO newStruct = new JujurandirVO();
		lock(memJujurandirVO)
		{
			// Reads the block into the shared buffer while the lock is held.
			inStream.Read(memJujurandirVO, 0, JujurandirVOLenght);
			int index = 0;
			
			Protocol.Deserialize(out newStruct.i_playerState, memJujurandirVO, ref index);
			Protocol.Deserialize(out newStruct.i_currentAction, memJujurandirVO, ref index);

			Protocol.Deserialize(out newStruct.f_currentLife, memJujurandirVO, ref index);

			Protocol.Deserialize(out newStruct.f_currentTimeToRecoveryFromStun, memJujurandirVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToRecoveryFromDamage, memJujurandirVO, ref index);

			Protocol.Deserialize(out newStruct.f_currentTimeToAuthorizeWarCry, memJujurandirVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToAuthorizeRodAttack, memJujurandirVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToAuthorizeTreeAttack, memJujurandirVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentAimingTime, memJujurandirVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentExhaustedTime, memJujurandirVO, ref index);

			// The five flags decode with > 0, in the order they were written.
			int binary = 0;
			Protocol.Deserialize(out binary, memJujurandirVO, ref index);
			newStruct.b_cyclonicOrientationIsRight = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memJujurandirVO, ref index);
			newStruct.b_walkBack = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memJujurandirVO, ref index);
			newStruct.b_right = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memJujurandirVO, ref index);
			newStruct.b_inAir = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memJujurandirVO, ref index);
			newStruct.b_moveInput = binary > 0 ? true : false;
			
			Vector2 vector2 = Vector2.zero;
			Protocol.Deserialize(out vector2.x, memJujurandirVO, ref index);
			Protocol.Deserialize(out vector2.y, memJujurandirVO, ref index);
			newStruct.v2_position = vector2;
			
			Protocol.Deserialize(out vector2.x, memJujurandirVO, ref index);
			Protocol.Deserialize(out vector2.y, memJujurandirVO, ref index);
			newStruct.v2_currentSpeed = vector2;
			
			Protocol.Deserialize(out vector2.x, memJujurandirVO, ref index);
			Protocol.Deserialize(out vector2.y, memJujurandirVO, ref index);
			newStruct.v2_groundReference = vector2;
		}
		return newStruct;
	}
	#endregion

	#region CYBER BRUNO VO CALLBACK'S
	//ORDER OF SERIALIZATION, SEND BY ORDER, RECEIVE BY ORDER
    public static short SerializeCyberBrunoVO(StreamBuffer outStream, object customObject)
	{
		// Six ints fill bytes 0–23, and the floats begin with f_currentLife at byte 24.
		CyberBrunoVO _compositionVO = (CyberBrunoVO)customObject;
		int index = 0;
		
		lock(memCyberBrunoVO)
		{
			byte[] bytes = memCyberBrunoVO;
			// The three PointOn ints come right after the stun count, as left, right, center; the
			// deserializer reads them back in that same order.
			Protocol.Serialize(_compositionVO.i_playerState, bytes, ref index);
			Protocol.Serialize(_compositionVO.i_currentAction, bytes, ref index);
			Protocol.Serialize(_compositionVO.i_stunCount, bytes, ref index);
			Protocol.Serialize(_compositionVO.i_leftPointOn, bytes, ref index);
			Protocol.Serialize(_compositionVO.i_rightPointOn, bytes, ref index);
			Protocol.Serialize(_compositionVO.i_centerPointOn, bytes, ref index);

			// Seven timing and life floats follow the ints, ending with
			// f_currentTimeToAuthorizeInvertControlsAttack.
			Protocol.Serialize(_compositionVO.f_currentLife, bytes, ref index);
			Protocol.Serialize(_compositionVO.f_currentTimeToRecoveryFromStun, bytes, ref index);
			Protocol.Serialize(_compositionVO.f_currentTimeToRecoveryFromDamage, bytes, ref index);
			Protocol.Serialize(_compositionVO.f_currentTimeToAuthorizeChargeAttack, bytes, ref index);
			Protocol.Serialize(_compositionVO.f_currentTimeToAuthorizeWaveAttack, bytes, ref index);
			Protocol.Serialize(_compositionVO.f_currentTimeToAuthorizeCommonAttack, bytes, ref index);
			Protocol.Serialize(_compositionVO.f_currentTimeToAuthorizeInvertControlsAttack, bytes, ref index);

			// The four movement flags are written as 1 or 0 in the shared order walkBack, right,
			// inAir, moveInput.
			int binary = _compositionVO.b_walkBack ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _compositionVO.b_right ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _compositionVO.b_inAir ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _compositionVO.b_moveInput ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			
			// The three Vector2 values come last, in the order position, currentSpeed,
			// groundReference.
			Vector2 vector2 = _compositionVO.v2_position;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);
			
			vector2 = _compositionVO.v2_currentSpeed;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);

			vector2 = _compositionVO.v2_groundReference;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);

			// The full CyberBrunoVOLenght of 100 bytes is copied from the shared buffer, and that
			// same constant is returned.
			outStream.Write(bytes, 0, CyberBrunoVOLenght);
		}
		return CyberBrunoVOLenght;
	}
	
	/// <summary>
	/// Reads CyberBrunoVOLenght bytes and decodes the fields in the order SerializeCyberBrunoVO
	/// wrote them. The length argument is ignored.
	/// </summary>
	private static object DeserializeCyberBrunoVO(StreamBuffer inStream, short length)
	{
		CyberBrunoVO newStruct = new CyberBrunoVO();
		lock(memCyberBrunoVO)
		{
			// The whole block is read into the shared buffer first, and all parsing happens inside
			// the lock.
			inStream.Read(memCyberBrunoVO, 0, CyberBrunoVOLenght);
			int index = 0;
			
			Protocol.Deserialize(out newStruct.i_playerState, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out newStruct.i_currentAction, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out newStruct.i_stunCount, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out newStruct.i_leftPointOn, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out newStruct.i_rightPointOn, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out newStruct.i_centerPointOn, memCyberBrunoVO, ref index);

			Protocol.Deserialize(out newStruct.f_currentLife, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToRecoveryFromStun, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToRecoveryFromDamage, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToAuthorizeChargeAttack, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToAuthorizeWaveAttack, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToAuthorizeCommonAttack, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToAuthorizeInvertControlsAttack, memCyberBrunoVO, ref index);
			
			// The four movement flags decode with > 0.
			int binary = 0;
			Protocol.Deserialize(out binary, memCyberBrunoVO, ref index);
			newStruct.b_walkBack = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memCyberBrunoVO, ref index);
			newStruct.b_right = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memCyberBrunoVO, ref index);
			newStruct.b_inAir = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memCyberBrunoVO, ref index);
			newStruct.b_moveInput = binary > 0 ? true : false;

			Vector2 vector2 = Vector2.zero;
			Protocol.Deserialize(out vector2.x, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out vector2.y, memCyberBrunoVO, ref index);
			newStruct.v2_position = vector2;
			
			Protocol.Deserialize(out vector2.x, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out vector2.y, memCyberBrunoVO, ref index);
			newStruct.v2_currentSpeed = vector2;
			
			Protocol.Deserialize(out vector2.x, memCyberBrunoVO, ref index);
			Protocol.Deserialize(out vector2.y, memCyberBrunoVO, ref index);
			newStruct.v2_groundReference = vector2;
		}
		return newStruct;
	}
	#endregion

	#region ESPIRRO VO CALLBACK'S
	//ORDER OF SERIALIZATION, SEND BY ORDER, RECEIVE BY ORDER
    public static short SerializeEspirroVO(StreamBuffer outStream, object customObject)
	{
		// The 108-byte layout: 4 ints at 0–15, 9 floats at 16–51, 8 flags at 52–83 and 3 Vector2
		// values at 84–107.
		EspirroVO _espirroVO = (EspirroVO)customObject;
		int index = 0;
		
		lock(memEspirroVO)
		{
			byte[] bytes = memEspirroVO;
			// The ints are state, action, current spot and hits to stun.
			Protocol.Serialize(_espirroVO.i_playerState, bytes, ref index);
			Protocol.Serialize(_espirroVO.i_currentAction, bytes, ref index);
			Protocol.Serialize(_espirroVO.i_currentSpot, bytes, ref index);
			Protocol.Serialize(_espirroVO.i_currentHitsToStun, bytes, ref index);

			// The nine timer and life floats run from byte 16 to byte 51.
			Protocol.Serialize(_espirroVO.f_currentLife, bytes, ref index);
			Protocol.Serialize(_espirroVO.f_currentTimeToRecoveryFromStun, bytes, ref index);
			Protocol.Serialize(_espirroVO.f_currentTimeToRecoveryFromDamage, bytes, ref index);
			Protocol.Serialize(_espirroVO.f_currentTimeToChangeSide, bytes, ref index);
			Protocol.Serialize(_espirroVO.f_currentTimeBetweenFireAttacks, bytes, ref index);
			Protocol.Serialize(_espirroVO.f_currentTimeToAuthorizeThrowEvandrinho, bytes, ref index);
			Protocol.Serialize(_espirroVO.f_currentTimeToSearchEvandrinho, bytes, ref index);
			Protocol.Serialize(_espirroVO.f_currentTimeToAling, bytes, ref index);
			Protocol.Serialize(_espirroVO.f_currentTimeToSendNewStartEvandrinhoSearch, bytes, ref index);

			// Eight flags at 4 bytes each take bytes 52–83: four type-specific flags first, then
			// walkBack, right, inAir and moveInput.
			int binary = _espirroVO.b_withEvandrinho ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _espirroVO.b_callTigersRun ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _espirroVO.b_firstGhost ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _espirroVO.b_secondGhost ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _espirroVO.b_walkBack ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _espirroVO.b_right ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _espirroVO.b_inAir ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			binary = _espirroVO.b_moveInput ? 1 : 0;
			Protocol.Serialize(binary, bytes, ref index);
			
			// The vectors are position 84–91, currentSpeed 92–99 and groundReference 100–107.
			Vector2 vector2 = _espirroVO.v2_position;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);
			
			vector2 = _espirroVO.v2_currentSpeed;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);
			
			vector2 = _espirroVO.v2_groundReference;
			Protocol.Serialize(vector2.x, bytes, ref index);
			Protocol.Serialize(vector2.y, bytes, ref index);
			
			// Writes 108 bytes, exactly the span the fields above fill.
			outStream.Write(bytes, 0, EspirroVOLenght);
		}
		return EspirroVOLenght;
	}
	
	/// <summary>
	/// Inverse of SerializeEspirroVO. It reads 108 bytes and decodes them in serialization order.
	/// The length argument is ignored.
	/// </summary>
	private static object DeserializeEspirroVO(StreamBuffer inStream, short length)
	{
		EspirroVO newStruct = new EspirroVO();
		lock(memEspirroVO)
		{
			// Reads the block into the shared buffer under its lock, before any field is parsed.
			inStream.Read(memEspirroVO, 0, EspirroVOLenght);
			int index = 0;
			
			Protocol.Deserialize(out newStruct.i_playerState, memEspirroVO, ref index);
			Protocol.Deserialize(out newStruct.i_currentAction, memEspirroVO, ref index);
			Protocol.Deserialize(out newStruct.i_currentSpot, memEspirroVO, ref index);
			Protocol.Deserialize(out newStruct.i_currentHitsToStun, memEspirroVO, ref index);
			
			Protocol.Deserialize(out newStruct.f_currentLife, memEspirroVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToRecoveryFromStun, memEspirroVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToRecoveryFromDamage, memEspirroVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToChangeSide, memEspirroVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeBetweenFireAttacks, memEspirroVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToAuthorizeThrowEvandrinho, memEspirroVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToSearchEvandrinho, memEspirroVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToAling, memEspirroVO, ref index);
			Protocol.Deserialize(out newStruct.f_currentTimeToSendNewStartEvandrinhoSearch, memEspirroVO, ref index);
			
			// The eight flags decode with > 0 in the exact order written. Swapping any two lines
			// here silently swaps the two values on the receiving side.
			int binary = 0;
			Protocol.Deserialize(out binary, memEspirroVO, ref index);
			newStruct.b_withEvandrinho = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memEspirroVO, ref index);
			newStruct.b_callTigersRun = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memEspirroVO, ref index);
			newStruct.b_firstGhost = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memEspirroVO, ref index);
			newStruct.b_secondGhost = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memEspirroVO, ref index);
			newStruct.b_walkBack = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memEspirroVO, ref index);
			newStruct.b_right = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memEspirroVO, ref index);
			newStruct.b_inAir = binary > 0 ? true : false;
			Protocol.Deserialize(out binary, memEspirroVO, ref index);
			newStruct.b_moveInput = binary > 0 ? true : false;
			
			// The reused Vector2 local is copied into each field in turn: position, currentSpeed,
			// groundReference.
			Vector2 vector2 = Vector2.zero;
			Protocol.Deserialize(out vector2.x, memEspirroVO, ref index);
			Protocol.Deserialize(out vector2.y, memEspirroVO, ref index);
			newStruct.v2_position = vector2;
			
			Protocol.Deserialize(out vector2.x, memEspirroVO, ref index);
			Protocol.Deserialize(out vector2.y, memEspirroVO, ref index);
			newStruct.v2_currentSpeed = vector2;
			
			Protocol.Deserialize(out vector2.x, memEspirroVO, ref index);
			Protocol.Deserialize(out vector2.y, memEspirroVO, ref index);
			newStruct.v2_groundReference = vector2;
		}
		return newStruct;
	}
	#endregion

	#endregion
}
