/*
 * Records and replays a game's input as a header followed by one 16-bit value per update.
 * Recording goes to a temporary file in the replay folder. SaveAs copies that file into a .rep
 * file behind the score and arrival, and playback reads this combined layout. The Mode set by
 * BeginPlay or BeginRecode decides whether Update feeds stored values into the InputManager or
 * writes live input. Close, also called on the game-end event, releases whichever stream is open.
 * Static helpers list saved replays and read their leading summary fields.
 */
using System;
using System.Linq;
using System.IO;
using Masa.Util;
using Masa.Util.Input;

namespace ObdaDor.Onryo.Engine {
    public class ReplayHeader {
        public Double Score;
        public Int32 Arrival;
        public Int32 Version;
        public Int32 Character;
        public Int32 Mode;
        public Int32 IsPractice;
        public Int32 RandSeed;
        public Status.RankParams RankParams;

        public ReplayHeader() {
            Version = _.Version;
            RankParams = new Status.RankParams();
        }
        public ReplayHeader(short chara, int seed, int mode)
            : this() {
            Character = chara;
            RandSeed = seed;
            Mode = mode;
            IsPractice = 0;
        }
        public ReplayHeader(short chara, int seed, int mode, int start, Status.RankParams ranks) 
            : this(chara, seed, mode) {
            IsPractice = start;
            RankParams = ranks;
        }

        public static int SizeInBytes {
            get {
                return 62;
            }
        }
    }
    public class ExtraReplayHeader {
        public Double Score;
        public Int32 Arrival;
        public Int32 Version;
        public Int32 ShipType;
        public Int32 Mode;
        public Int32 IsPractice;
        /// <summary>
        /// Accepts a header whose version matches the running game's version or equals 100.
        /// </summary>
        public bool IsValid { get { return Version == _.Version || Version == 100; } }
        public ExtraReplayHeader() {}
        public ExtraReplayHeader(double score, int arrival, int version, int ship, int mode, int practice) {
            Score = score;
            Arrival = arrival;
            Version = version;
            ShipType = ship;
            Mode = mode;
            IsPractice = practice;
        }
    }
    public class ReplayManager {

        public static readonly int AllPracticeValue=-1;
        public ReplayMode Mode { get; private set; }
        private BinaryWriter Writer = null;
        private BinaryReader Reader = null;

        private static string ReplayPath { get { return "replay"; } }

        public static System.Collections.Generic.IEnumerable<string> EnumerateReplay() {
            CreateDirectory();
            return Directory.EnumerateFiles(ReplayPath, "*.rep");
        }
        public static string GetFileName(int index) {
            return Path.Combine(ReplayPath, (index.ToString() + ".rep"));
        }
        private static void CreateDirectory() {
            if(!Directory.Exists(ReplayPath)) {
                Directory.CreateDirectory(ReplayPath);
            }
        }
        public static bool IsValidItem(string fileName) {
            // A missing, unreadable or too-short file yields a null header and therefore counts as
            // invalid.
            var header = GetExtraHeader(fileName);
            if(header != null && header.IsValid) {
                return true;
            }
            return false;
        }
        public static ExtraReplayHeader GetExtraHeader(string fileName) {
            if(!File.Exists(fileName)) {
                return null;
            }
            try {
                using(BinaryReader reader = new BinaryReader(File.OpenRead(fileName))) {
                    // Reads the leading fields in the order SaveAs and OpenWrite wrote them:
                    // score, arrival, version, the recorded character (read as ShipType), mode and
                    // practice flag.
                    var header = new ExtraReplayHeader() {
                        Score = reader.ReadDouble(),
                        Arrival = reader.ReadInt32(),
                        Version = reader.ReadInt32(),
                        ShipType = reader.ReadInt32(),
                        Mode = reader.ReadInt32(),
                        IsPractice = reader.ReadInt32()
                    };
                    return header;
                }
            }
            catch {
                // Any read failure, such as end of stream on a truncated file, becomes null.
                return null;
            }
        }
        public static ExtraReplayHeader[] GetExtraHeaders(int count) {
            // When the folder is absent, it is created and every slot is null, since no replay
            // file can exist yet.
            if(!Directory.Exists(ReplayPath)) {
                Directory.CreateDirectory(ReplayPath);
                return Enumerable.Repeat<ExtraReplayHeader>(null, count).ToArray();
            }
            var headers = new ExtraReplayHeader[count];
            // Slot i is read from i.rep, the same name that GetFileName and SaveAs(int) produce; a
            // missing file leaves null in that slot.
            foreach(var p in Enumerable.Range(0, count).Select(i => new {
                index = i,
                path = Path.Combine(ReplayPath, (i.ToString() + ".rep"))
            })) {
                headers[p.index] = GetExtraHeader(p.path);
            }
            return headers;
        }




        #region　ロード&セーブ
        public ReplayManager() {
            // Subscribes to the game-end event so an open replay stream is closed when a game
            // finishes.
            _.STG.onGameEnd += this.GameEnd;
        }
        public ReplayHeader BeginPlay(string fileName) {
            this.Mode = ReplayMode.Play;
            return OpenRead(fileName);
        }
        public void BeginRecode(ReplayHeader header) {
            this.Mode = ReplayMode.Recode;
            OpenWrite(header);
        }
        public void Close() {
            if(this.Mode == ReplayMode.Recode) {
                CloseWrite();

            } else if(this.Mode == ReplayMode.Play) {
                CloseRead();
            }
        }
        public void SaveAs(string name, ExtraReplayHeader exheader) {
            CreateDirectory();
            try {
                // Reads the whole temporary recording written by OpenWrite and UpdateWrite. The
                // saved file is that recording preceded by a double and an Int32, making it 12
                // bytes longer.
                var replaydata = File.ReadAllBytes(@"replay\tmp");

                BinaryWriter writer = new BinaryWriter(File.Open(Path.Combine(ReplayPath, name), FileMode.Create, FileAccess.Write));
                writer.Write(exheader.Score);
                writer.Write(exheader.Arrival);
                writer.Write(replaydata);
                writer.Close();
            }
            catch {
                // Any failure while reading or writing abandons the save without reporting it.
                return;
            }
        }
        public void SaveAs(int index, ExtraReplayHeader exheader) {
            SaveAs((index.ToString() + ".rep"), exheader);
        }
        private void OpenWrite(ReplayHeader header) { 
            CreateDirectory();
            // Every recording overwrites the same tmp file. The header fields are written in the
            // order OpenRead expects after the score and arrival.
            Writer = new BinaryWriter(File.Open(@"replay\tmp", FileMode.Create, FileAccess.Write));

            Writer.Write(header.Version);
            Writer.Write(header.Character);
            Writer.Write(header.Mode);
            Writer.Write(header.IsPractice);
            Writer.Write(header.RandSeed);

            Writer.Write(header.RankParams.Velocity);
            Writer.Write(header.RankParams.Number);
            Writer.Write(header.RankParams.Width  );
            Writer.Write(header.RankParams.Pace   );
        }
        private ReplayHeader OpenRead(string fileName) {
            CreateDirectory();

            var header = new ReplayHeader();

            Reader = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read));

            // Score and arrival, which only SaveAs writes, are consumed here to reach the recorded
            // header but are not returned.
            ExtraReplayHeader exheader = new ExtraReplayHeader();
            exheader.Score = Reader.ReadDouble();
            exheader.Arrival = Reader.ReadInt32();

            header.Version = Reader.ReadInt32();
            header.Character = Reader.ReadInt32();
            header.Mode= Reader.ReadInt32();
            header.IsPractice = Reader.ReadInt32();
            header.RandSeed = Reader.ReadInt32();
            header.RankParams = ReadRankParams(Reader);
            return header;
        }
        private Status.RankParams ReadRankParams(BinaryReader reader) {
            return new Status.RankParams(
                reader.ReadDouble(),
                reader.ReadDouble(),
                reader.ReadDouble(),
                reader.ReadDouble()
            );
        }
        #endregion

        public void Update(InputManager input) {
            if(Mode == ReplayMode.Play) {
                // In play mode each update consumes one 16-bit value from the file, which keeps
                // playback in step with the recorded updates.
                input.UpdateGamePlayFromValue(UpdateRead());
                return;
            }
            if(Mode == ReplayMode.Recode) {
                UpdateWrite(input.InputValue);
                input.UpdateGamePlayFromControl();
            }
        }
        private void UpdateWrite(Int16 input) {
            Writer.Write(input);
        }
        private Int16 UpdateRead() {
            try {
                // Past the end of the recording, or on any read error, the input becomes 0 instead
                // of an exception.
                return Reader.ReadInt16();
            }
            catch(Exception) {
                return 0;
            }
        }
        private void CloseWrite() {
            if(Writer == null) {
                try { throw new Exception(); }
                catch { }
            }
            Writer.Close();
            Writer = null;
        }
        private void CloseRead() {
            if(Reader == null) {
                try { throw new Exception(); }
                catch { }
            }
            Reader.Close();
            Reader = null;
        }
        private void GameEnd(EndType end) {
            Close();
        }
    }
}
