/*
 * Gathers the program's shared constants in one namespace: numeric item identifiers, the login
 * server host and two ports, request path strings, language codes and parameter keys. All of them
 * are compile-time constants except the server host, which is read from the environment at
 * runtime.
 */
using UnityEngine;

namespace Constant
{
    /// <summary>
    /// Every item member has an explicit value, so adding or reordering members never shifts
    /// existing numbers. The values jump from 64 to 100, and the sentinel values sit outside the
    /// item range.
    /// </summary>
    public enum ITEMID
    {
        ITEM_NONE = 0,
        IT001 = 1,
        IT002 = 2,
        IT003 = 3,
        IT004 = 4,
        IT005 = 5,
        IT006 = 6,
        IT007 = 7,
        IT008 = 8,
        IT009 = 9,
        IT010 = 10,
        IT011 = 11,
        IT012 = 12,
        IT013 = 13,
        IT014 = 14,
        IT015 = 15,
        IT016 = 16,
        IT017 = 17,
        IT018 = 18,
        IT019 = 19,
        IT020 = 20,
        IT021 = 21,
        IT022 = 22,
        IT023 = 23,
        IT024 = 24,
        IT025 = 25,
        IT026 = 26,
        IT027 = 27,
        IT028 = 28,
        IT029 = 29,
        IT030 = 30,
        IT031 = 31,
        IT032 = 32,
        IT033 = 33,
        IT034 = 34,
        IT035 = 35,
        IT036 = 36,
        IT037 = 37,
        IT038 = 38,
        IT039 = 39,
        IT040 = 40,
        IT041 = 41,
        IT042 = 42,
        IT043 = 43,
        IT044 = 44,
        IT045 = 45,
        IT046 = 46,
        IT047 = 47,
        IT048 = 48,
        IT049 = 49,
        IT050 = 50,
        IT051 = 51,
        IT052 = 52,
        IT053 = 53,
        IT054 = 54,
        IT055 = 55,
        IT056 = 56,
        IT057 = 57,
        IT058 = 58,
        IT059 = 59,
        IT060 = 60,
        IT061 = 61,
        IT062 = 62,
        IT063 = 63,
        IT064 = 64,
        IT100 = 100,
        IT101 = 101,
        IT102 = 102,
        IT103 = 103,
        IT104 = 104,
        // Bounds of the item types kept in the user's item list: every ITxxx, not coins or ITEM_EMPTY.
        LIFE_GAME_PLAY = -1,
        /// <summary>
        /// 999 lies between IT104 and ITEMCOIN, so every ITxxx value falls between -1 and 999,
        /// while ITEMCOIN and ITEM_EMPTY lie above it.
        /// </summary>
        _MONSTER_MAX = 999,

        ITEMCOIN = 1000,
        ITEM_EMPTY = 1001,
        /// <summary>
        /// MAX has no explicit value, so it takes ITEM_EMPTY plus one, which is 1002; adding a
        /// member after ITEM_EMPTY would change it.
        /// </summary>
        MAX
    };

    //-------------------------------------------------------------
    // 서버
    //-------------------------------------------------------------
    public struct Server
    {
        /// <summary>
        /// Being static readonly, this is read once when the struct's statics are first
        /// initialized, so setting LOGIN_SERVER_HOST later in the process has no effect; when the
        /// variable is unset, the fixed fallback is used.
        /// </summary>
        public static readonly string IP_AUTHORIZATION = System.Environment.GetEnvironmentVariable("LOGIN_SERVER_HOST") ?? "192.168.1.115";
        /// <summary>
        /// Because these are const, the port values are copied into any assembly that uses them, so
        /// changing them requires rebuilding those assemblies.
        /// </summary>
        public const int PORT_AUTHORIZATION = 25001;
        public const int PORT_DATA = 25002;
    }

    //-------------------------------------------------------------
    // 경로
    //-------------------------------------------------------------
    public struct Path
    {
        // 1. 로그인 인증 서버
        public const string SERVER_LIST = "/retrieveserverlist";                // 서버 리스트를 가져온다.
        public const string CHECK_USER_EXIST = "/checkuserexist";               // 유저의 계정이 존재하는지 확인한다.
        public const string REGISTER_USER = "/registeruser";                    // 회원가입
        public const string LOGIN = "/login";                                   // 로그인
        public const string SELECT_SERVER = "/selectserver";                    // 서버를 선택하다.
        public const string SET_ACCESSTOKEN = "/setaccesstoken";                // 엑세스 토큰을 이용한 인증 서버 시스템

        // 1. 유저 정보 서버
        public const string GET_USER_ITEMS = "/getuseritems";                   // 보유 아이템 조회
        /// <summary>
        /// Each path starts with a slash and carries no host or port.
        /// </summary>
        public const string GET_ITEM_LIST = "/getitemlist";                     // 아이템 리스트 조회
        public const string GET_USER_DATA = "/getuserdata";                     // 유저 데이터 가져오기
        public const string SET_GAME_RESULT = "/setgameresult";
        public const string GET_COMPOSITE_ITEM_LIST = "/getcompositeitemlist";      // 조합 아이템 리스트 가져오기
        public const string GET_USER_COMPOSED_ITEM_LIST = "/getusercomposeitemlist";      // 유저가 조합 가능한 아이템 리스트 가져오기
        public const string GET_USER_STAGE = "/getuserstage";                              // 유저 스테이지 정보를 가져온다.
        public const string GET_USER_COMPOSED_SKILL_LIST = "/getusercomposedskilllist";      // 유저가 조합 가능한 스킬 리스트 가져오기
    };

    //-------------------------------------------------------------
    // 언어
    //-------------------------------------------------------------
    public enum Language
    {
        /// <summary>
        /// Members take the implicit values 0 to 4, so NONE is 0 and END is 4, one past CNS.
        /// </summary>
        NONE,
        EN,
        CN,
        CNS,
        END
    }

    //-------------------------------------------------------------
    // 파라미터
    //-------------------------------------------------------------
    public struct Param
    {
        /// <summary>
        /// Both values are lowercase literals, and any lookup by these keys depends on their exact
        /// spelling.
        /// </summary>
        public const string USERNAME = "username";
        public const string DATA = "data";
    }
}
