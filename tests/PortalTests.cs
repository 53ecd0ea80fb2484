using System.Data;
using System.Net;
using PELREREN.Lync.Common;
using Xunit;

namespace PELREREN.Lync.Tests
{
    /// <summary>
    /// The add-in's web calls through WebAccess and the models, made as its code makes them and
    /// reading the columns it reads, against the portal stand-in.
    /// </summary>
    [Collection("portal")]
    public class PortalTests
    {
        /// <summary>
        /// Download URLs take the form Message/{sender key}/{message key}/{file key}_{escaped file
        /// name}.
        /// </summary>
        const string FileUrl = "http://portal.example/lyncaddin/Message/";
        readonly PortalFixture portal;

        public PortalTests(PortalFixture portal)
        {
            this.portal = portal;
        }

        static DataSet Call<T>(string method, T model) => WebAccess.GetData(PortalFixture.Api + method, model);

        /// <summary>
        /// Gives one column's cells as strings, in row order, for comparison with an expected
        /// array.
        /// </summary>
        static string[] Column(DataTable table, int index) => table.Rows.Cast<DataRow>().Select(r => r[index].ToString()).ToArray();

        /// <summary>
        /// Column 3 is the box type, column 1 the parent key (TOP for a top-level box) and column 0
        /// the key returned. The tests use type 1 as inbox, 2 as sent and 5 as trash.
        /// </summary>
        static string Box(string userKey, int type) =>
            Call("GetMessageBox", new MessageBoxInfo { UserKey = userKey }).Tables[0].Rows.Cast<DataRow>()
                .First(r => Convert.ToInt32(r[3]) == type && r[1].ToString() == "TOP")[0].ToString();

        static DataSet List(string userKey, string boxKey, bool unRead = false, int page = 1) =>
            Call("GetMessageList", new MessageLIstInfo { UserKey = userKey, BoxKey = boxKey, Page = page, Searchtext = "", UnRead = unRead });

        /// <summary>
        /// Mirrors the add-in's send: upload first, map the returned keys onto the files, then post
        /// the message under the returned message key.
        /// </summary>
        static string Send(string userKey, string subject, List<MessageFileInfo> files, params MessageRecipientInfo[] recipients)
        {
            var model = new MessageSendInfo { UserKey = userKey, Subject = subject, BodyContent = "body " + subject, MessageType = 1, Files = files };
            model.Recipients.AddRange(recipients);
            string keys = WebAccess.SaveMessageFile(files, model, "http://portal.example/lyncaddin/FileUpload/", "http://portal.example/", userKey);
            // ProBar must reach 100 even for an empty file list, as in ListPagesByTen.
            Assert.Equal(100, model.ProBar);
            // The reply is the message key followed by one key for each uploaded file, joined by
            // ';'. Only files with an empty MessageKey take the next key. For example, with files
            // new A, forwarded B and new C and a reply of M;a;c, A gets a, C gets c and B keeps
            // its FileKey.
            string[] split = keys.Split(';');
            for (int i = 0, k = 1; i < files.Count; i++)
                if (files[i].MessageKey == "") files[i].FileKey = split[k++];
            model.MessageKey = split[0];
            Call("SetMessageSend", model);
            return model.MessageKey;
        }

        [Fact]
        public void SignInChartSearchImAndAutocomplete()
        {
            DataTable login = Call("GetLogin", new OrgItemModel { Sip = "hong@pelreren.example" }).Tables[0];
            Assert.Equal(new object[] { "U002", "홍길동", "ko", "1.0.0.0" }, login.Rows[0].ItemArray);
            // An unknown sip gives an empty table rather than an error.
            Assert.Empty(Call("GetLogin", new OrgItemModel { Sip = "nobody@pelreren.example" }).Tables[0].Rows);

            DataSet top = Call("GetOrg", new OrgItemModel { Deptcode = "TOP" });
            Assert.Equal("D000", top.Tables[0].Rows[0]["deptcode"]);
            Assert.True(Convert.ToBoolean(top.Tables[0].Rows[0]["count"]));
            DataSet dev = Call("GetOrg", new OrgItemModel { Deptcode = "D200" });
            Assert.Equal(new[] { "플랫폼파트" }, Column(dev.Tables[0], dev.Tables[0].Columns["displayname"].Ordinal));
            Assert.Equal("1", dev.Tables[0].Rows[0]["Type"]);
            Assert.Equal("lee@pelreren.example", dev.Tables[1].Rows[0]["address"]);
            Assert.Equal("차장", dev.Tables[1].Rows[0]["LevelName"]);
            Assert.False(Convert.ToBoolean(dev.Tables[1].Rows[0]["count"]));

            DataSet search = Call("GetSearch", new SearchInfo { SearchText = "개발" });
            Assert.Equal("개발팀", search.Tables[0].Rows[0]["displayname"]);
            // Column 1 of the user table is the address. A team name finds the department in
            // Tables[0] and its member in Tables[1], and text that matches nobody leaves Tables[1]
            // empty.
            Assert.Equal(new[] { "lee@pelreren.example" }, Column(search.Tables[1], 1));
            Assert.Equal(new[] { "jung@pelreren.example" }, Column(Call("GetSearch", new SearchInfo { SearchText = "영업팀장" }).Tables[1], 1));
            Assert.Empty(Call("GetSearch", new SearchInfo { SearchText = "없는사람" }).Tables[1].Rows);

            // A department address expands to its members. Three addresses give four: the
            // department's three members, then the remaining user. The user listed both directly
            // and through the department appears once.
            DataSet im = Call("GetDeptUser", new List<string> { "dev@pelreren.example", "jung@pelreren.example", "lee@pelreren.example" });
            Assert.Equal(new[] { "lee@pelreren.example", "park@pelreren.example", "choi@pelreren.example", "jung@pelreren.example" }, Column(im.Tables[0], 0));

            // A partial sip is enough: the first row holds the full address and the display name.
            DataSet auto = Call("GetAutoCoplate", new MessageRecipientInfo { UserSip = "park" });
            Assert.Equal(new[] { "park@pelreren.example", "박철수" }, auto.Tables[0].Rows[0].ItemArray);
        }

        [Fact]
        public void MessageWithFileIsListedReadAndDownloaded()
        {
            // The file name has a space and non-ASCII letters, so the download URL must escape it.
            string path = Path.Combine(Directory.CreateTempSubdirectory("attach").FullName, "보고서 1.txt");
            File.WriteAllText(path, "attached content");
            var file = new MessageFileInfo { FileName = Path.GetFileName(path), FilePath = Path.GetDirectoryName(path) };
            string key = Send("U002", "with file", new List<MessageFileInfo> { file },
                new MessageRecipientInfo { UserSip = "lee@pelreren.example", DisplayName = "이영희" },
                new MessageRecipientInfo { UserSip = "platform@pelreren.example", DisplayName = "플랫폼파트" });

            string inbox = Box("U004", 1);
            DataSet unread = List("U004", inbox, unRead: true);
            // Single also requires exactly one row with this key. Column 1 is the message key, 2
            // the sender's name and 8 the box key. Tables[1] holds the page count, and an inbox
            // list has exactly two tables.
            DataRow row = unread.Tables[0].Rows.Cast<DataRow>().Single(r => r[1].ToString() == key);
            Assert.Equal("홍길동", row[2]);
            Assert.Equal(1, Convert.ToInt32(row[5]));
            Assert.Equal(0, Convert.ToInt32(row[6]));
            Assert.Equal(inbox, row[8]);
            Assert.Equal(1, Convert.ToInt32(unread.Tables[1].Rows[0][0]));
            Assert.Equal(2, unread.Tables.Count);

            // Opening the message as U004 marks it read, so the unread list checked afterwards no
            // longer has it.
            DataSet message = Call("GetMessage", new MessageSendInfo { MessageKey = key, BoxKey = inbox, UserKey = "U004" });
            object[] head = message.Tables[0].Rows[0].ItemArray;
            // Head columns 0 to 5 are key, reader, box, 1, subject and body. Column 6 is skipped,
            // and 7 to 10 hold the sender's name, address, 1 and user key; the key feeds the
            // download URL.
            Assert.Equal(new object[] { key, "U004", inbox, 1L, "with file", "body with file" }, head.Take(6));
            Assert.Equal(new object[] { "홍길동", "hong@pelreren.example", 1L, "U002" }, head.Skip(7));
            // Recipients come back as they were sent, with the department's address kept, not
            // expanded.
            Assert.Equal(new[] { "lee@pelreren.example", "platform@pelreren.example" }, Column(message.Tables[1], 0));
            DataRow fileRow = message.Tables[2].Rows[0];
            // 16 is the byte length of "attached content".
            Assert.Equal(16L, Convert.ToInt64(fileRow[2]));
            Assert.DoesNotContain(List("U004", inbox, unRead: true).Tables[0].Rows.Cast<DataRow>(), r => r[1].ToString() == key);

            string url = FileUrl + head[10] + "/" + fileRow[3] + "/" + fileRow[0] + "_" + Uri.EscapeDataString(fileRow[1].ToString());
            using (var client = new WebClient())
                Assert.Equal("attached content", client.DownloadString(url));

            string sent = Box("U002", 2);
            DataSet sentList = List("U002", sent);
            // A sent list has a third table, with one row for each recipient: column 0 the message
            // key, column 1 the display name.
            Assert.Equal(3, sentList.Tables.Count);
            Assert.Equal(new[] { "이영희", "플랫폼파트" }, sentList.Tables[2].Rows.Cast<DataRow>().Where(r => r[0].ToString() == key).Select(r => r[1].ToString()));
            DataTable readers = Call("GetMessage", new MessageSendInfo { MessageKey = key, BoxKey = sent, UserKey = "U002" }).Tables[1];
            // In the sender's view, column 2 of the first recipient row is still empty after
            // U004's read. It fills only once U003 opens the message in the next step.
            Assert.Equal("", readers.Rows[0][2]);

            Call("GetMessage", new MessageSendInfo { MessageKey = key, BoxKey = Box("U003", 1), UserKey = "U003" });
            readers = Call("GetMessage", new MessageSendInfo { MessageKey = key, BoxKey = sent, UserKey = "U002" }).Tables[1];
            Assert.NotEqual("", readers.Rows[0][2]);

            // Forwarded: the file already on the server comes along without an upload.
            var forwarded = new MessageFileInfo { FileKey = fileRow[0].ToString(), FileName = fileRow[1].ToString(), MessageKey = fileRow[3].ToString() };
            string fw = Send("U004", "FW : with file", new List<MessageFileInfo> { forwarded }, new MessageRecipientInfo { UserSip = "jung@pelreren.example" });
            // The forwarded message carries the original file key, so the stored file is reused
            // rather than uploaded again.
            Assert.Equal(fileRow[0], Call("GetMessage", new MessageSendInfo { MessageKey = fw, BoxKey = Box("U006", 1), UserKey = "U006" }).Tables[2].Rows[0][0]);
        }

        [Fact]
        public void ListPagesByTen()
        {
            for (int i = 0; i < 11; i++)
                Send("U001", "page " + i, new List<MessageFileInfo>(), new MessageRecipientInfo { UserSip = "hong@pelreren.example" });

            string inbox = Box("U002", 1);
            // Eleven messages at ten per page make a page count of 2.
            Assert.Equal(2, Convert.ToInt32(List("U002", inbox).Tables[1].Rows[0][0]));
            DataTable second = List("U002", inbox, page: 2).Tables[0];
            // Page two holds row number 11, which is the first message sent, so lists run newest
            // first.
            Assert.Equal(new[] { "11" }, Column(second, 0));
            Assert.Equal("page 0", second.Rows[0][3]);
        }

        [Fact]
        public void BoxesMovesTrashAndRestore()
        {
            string key = Send("U006", "to file away", new List<MessageFileInfo>(), new MessageRecipientInfo { UserSip = "ceo@pelreren.example" });
            string inbox = Box("U001", 1), trash = Box("U001", 5);
            // Type 6 is a user's own box, made under the inbox with a key the client picks.
            var mine = new MessageBoxInfo { BoxKey = "B1", BoxPKey = inbox, BoxType = 6, UserKey = "U001", Name = "프로젝트" };
            Call("GetMessageBoxAdd", mine);
            mine.Name = "프로젝트 A";
            Call("GetMessageBoxUpdate", mine);
            // The new box is the last row: key, parent key, name and type. The name shows that the
            // update took effect.
            DataRow added = Call("GetMessageBox", new MessageBoxInfo { UserKey = "U001" }).Tables[0].Rows.Cast<DataRow>().Last();
            Assert.Equal(new object[] { "B1", inbox, "프로젝트 A", 6L }, added.ItemArray);

            var item = new MessageLIstItemInfo { MessageKey = key, Box = inbox, UserKey = "U001", TargetBox = "B1" };
            // A move names the source Box and the TargetBox; afterwards B1 lists only this key.
            Call("SetMessageMove", new List<MessageLIstItemInfo> { item });
            Assert.Equal(new[] { key }, Column(List("U001", "B1").Tables[0], 1));

            item = new MessageLIstItemInfo { MessageKey = key, Box = "B1", UserKey = "U001" };
            // Deleting from B1 moves the message to trash instead of removing it.
            Call("SetMessageDelete", new List<MessageLIstItemInfo> { item });
            Assert.Empty(List("U001", "B1").Tables[0].Rows);
            Assert.Equal(new[] { key }, Column(List("U001", trash).Tables[0], 1));

            // An item with no message key restores the whole trash, each to the box it came from.
            Call("SetMessageRestore", new List<MessageLIstItemInfo> { new MessageLIstItemInfo { UserKey = "U001" } });
            Assert.Equal(new[] { key }, Column(List("U001", "B1").Tables[0], 1));

            // Deletes again so the trash holds one message for GetMessageClean, whose first cell
            // then reports 1, and the trash is left empty.
            Call("SetMessageDelete", new List<MessageLIstItemInfo> { item });
            DataSet clean = Call("GetMessageClean", new MessageBoxInfo { BoxKey = trash, UserKey = "U001", BoxType = 5 });
            Assert.Equal(1, Convert.ToInt32(clean.Tables[0].Rows[0][0]));
            Assert.Empty(List("U001", trash).Tables[0].Rows);

            // mine still carries key B1, so this deletes the box by that key.
            Call("GetMessageBoxDel", mine);
            Assert.DoesNotContain("B1", Column(Call("GetMessageBox", new MessageBoxInfo { UserKey = "U001" }).Tables[0], 0));
        }

        [Fact]
        public void FailedUploadGivesNoKeys()
        {
            var model = new MessageSendInfo { UserKey = "U002" };
            Assert.Equal("", WebAccess.SaveMessageFile(model.Files, model, "http://portal.example/lyncaddin/NoUpload/", "http://portal.example/", "U002"));
        }

        [Fact]
        public void LogReachesTheServiceAndNeverThrows()
        {
            Log.LogUrl = PortalFixture.Api;
            Log.Write(new InvalidOperationException("log me"), new IBaseModel { SelfSip = "hong@pelreren.example", Version = "1.0.0.0" });
            Assert.True(portal.Printed("LOG hong@pelreren.example 1.0.0.0 System.InvalidOperationException: log me"));

            // An unmapped URL and a null model: Write must return without throwing, and Printed
            // waits its five seconds before it reports false.
            Log.LogUrl = "http://portal.example/down/";
            Log.Write(new InvalidOperationException("lost"), null);
            Assert.False(portal.Printed("lost"));
        }
    }
}
