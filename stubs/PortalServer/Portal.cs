// Part of the portal web service stand-in (see Program.cs): the organisation, the message boxes,
// the messages and their files, all in memory.
using System.Data;
using Newtonsoft.Json;
using PELREREN.Lync.Common;

namespace PELREREN.Lync.PortalServer
{
    public class Dept { public string Code, Parent, Name, Address; }

    public class Person { public string Key, Address, Name, Dept, Level, Position, Phone, Mobile, Lang; }

    public class OrgData { public string Version; public Dept Company; public List<Dept> Depts; public List<Person> People; }

    public class Box { public string Key, PKey, Name, UserKey; public int Type; }

    public class Letter { public string UserKey, MessageKey, Box, FromBox, ReadDate = ""; public bool Sent; }

    public class StoredFile { public string FileKey, FileName, MessageKey; public byte[] Data; }

    public class Mail { public int Seq; public string Key, SenderKey, Subject, Body, Date; public int Type; public List<MessageRecipientInfo> Recipients; public List<StoredFile> Files; }

    public class Portal
    {
        const int PageSize = 10;
        static readonly string[] BoxNames = { "", "받은 쪽지함", "보낸 쪽지함", "보관함", "업무 보관함", "휴지통" };

        readonly OrgData org;
        readonly List<Box> boxes = new List<Box>();
        readonly List<Letter> letters = new List<Letter>();
        readonly List<Mail> mails = new List<Mail>();
        readonly List<StoredFile> files = new List<StoredFile>();
        int seq;

        public Portal(string orgJson)
        {
            org = JsonConvert.DeserializeObject<OrgData>(orgJson);
        }

        static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        static bool Has(string value, string text) => value != null && value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;

        static DataTable Table(DataSet ds, params string[] columns)
        {
            var table = ds.Tables.Add(ds.Tables.Count == 0 ? "Table" : "Table" + ds.Tables.Count);
            foreach (var column in columns) table.Columns.Add(column, typeof(object));
            return table;
        }

        static T Read<T>(string body) => JsonConvert.DeserializeObject<T>(body);

        Person PersonBy(string address) => org.People.FirstOrDefault(p => string.Equals(p.Address, address, StringComparison.OrdinalIgnoreCase));

        Dept DeptBy(string address) => org.Depts.FirstOrDefault(d => string.Equals(d.Address, address, StringComparison.OrdinalIgnoreCase));

        string DeptName(string code) => org.Depts.First(d => d.Code == code).Name;

        /// <summary>The people of a department and of all its sub-departments.</summary>
        IEnumerable<Person> PeopleUnder(string code) =>
            org.People.Where(p => p.Dept == code).Concat(org.Depts.Where(d => d.Parent == code).SelectMany(d => PeopleUnder(d.Code)));

        IEnumerable<Person> Expand(string address)
        {
            var dept = DeptBy(address);
            if (dept != null) return PeopleUnder(dept.Code);
            var person = PersonBy(address);
            return person == null ? Enumerable.Empty<Person>() : new[] { person };
        }

        List<Box> BoxesOf(string userKey)
        {
            for (int type = 1; type <= 5; type++)
                if (!boxes.Any(b => b.UserKey == userKey && b.Type == type && b.PKey == "TOP"))
                    boxes.Add(new Box { Key = userKey + "-" + type, PKey = "TOP", Name = BoxNames[type], Type = type, UserKey = userKey });
            return boxes.Where(b => b.UserKey == userKey).ToList();
        }

        Box BoxOf(string userKey, string boxKey) => BoxesOf(userKey).First(b => b.Key == boxKey);

        Letter LetterOf(MessageLIstItemInfo item) =>
            letters.First(l => l.UserKey == item.UserKey && l.MessageKey == item.MessageKey && (item.Box == null || l.Box == item.Box));

        public object Call(string method, string body)
        {
            lock (this)
            {
                switch (method)
                {
                    case "GetLogin": return GetLogin(Read<OrgItemModel>(body));
                    case "GetOrg": return GetOrg(Read<OrgItemModel>(body));
                    case "GetSearch": return GetSearch(Read<SearchInfo>(body));
                    case "GetDeptUser": return GetDeptUser(Read<List<string>>(body));
                    case "GetAutoCoplate": return GetAutoCoplate(Read<MessageRecipientInfo>(body));
                    case "GetMessageBox": return GetMessageBox(Read<MessageBoxInfo>(body));
                    case "GetMessageBoxAdd": return GetMessageBoxAdd(Read<MessageBoxInfo>(body));
                    case "GetMessageBoxUpdate": return GetMessageBoxUpdate(Read<MessageBoxInfo>(body));
                    case "GetMessageBoxDel": return GetMessageBoxDel(Read<MessageBoxInfo>(body));
                    case "GetMessageClean": return GetMessageClean(Read<MessageBoxInfo>(body));
                    case "GetMessageList": return GetMessageList(Read<MessageLIstInfo>(body));
                    case "GetMessage": return GetMessage(Read<MessageSendInfo>(body));
                    case "SetMessageSend": return SetMessageSend(Read<MessageSendInfo>(body));
                    case "SetMessageDelete": return SetMessageDelete(Read<List<MessageLIstItemInfo>>(body));
                    case "SetMessageRestore": return SetMessageRestore(Read<List<MessageLIstItemInfo>>(body));
                    case "SetMessageMove": return SetMessageMove(Read<List<MessageLIstItemInfo>>(body));
                    case "SetLog": return SetLog(Read<IBaseModel>(body));
                    default: return null;
                }
            }
        }

        DataSet GetLogin(OrgItemModel model)
        {
            var ds = new DataSet();
            var table = Table(ds, "key", "displayname", "lang", "version");
            var person = PersonBy(model.Sip);
            if (person != null) table.Rows.Add(person.Key, person.Name, person.Lang, org.Version);
            return ds;
        }

        DataSet OrgTables(IEnumerable<Dept> depts, IEnumerable<Person> people)
        {
            var ds = new DataSet();
            var deptTable = Table(ds, "key", "address", "displayname", "compname", "compcode", "deptname", "deptcode", "Type", "count");
            foreach (var d in depts)
                deptTable.Rows.Add(d.Code, d.Address, d.Name, org.Company.Name, org.Company.Code, d.Name, d.Code, "1",
                    org.Depts.Count(s => s.Parent == d.Code) + org.People.Count(p => p.Dept == d.Code));
            var peopleTable = Table(ds, "key", "address", "displayname", "compname", "compcode", "deptname", "deptcode", "Type",
                "LevelName", "PositionName", "LocationPhone", "MobilePhone", "count");
            foreach (var p in people)
                peopleTable.Rows.Add(p.Key, p.Address, p.Name, org.Company.Name, org.Company.Code, DeptName(p.Dept), p.Dept, "2",
                    p.Level, p.Position, p.Phone, p.Mobile, 0);
            return ds;
        }

        DataSet GetOrg(OrgItemModel model) =>
            OrgTables(org.Depts.Where(d => d.Parent == model.Deptcode), org.People.Where(p => p.Dept == model.Deptcode));

        DataSet GetSearch(SearchInfo model)
        {
            string text = model.SearchText ?? "";
            if (text.Length < 2) return OrgTables(Enumerable.Empty<Dept>(), Enumerable.Empty<Person>());
            return OrgTables(org.Depts.Where(d => Has(d.Name, text) || Has(d.Address, text)),
                org.People.Where(p => Has(DeptName(p.Dept), text) || Has(p.Name, text) || Has(org.Company.Name, text) || Has(p.Address, text) || Has(p.Position, text)));
        }

        DataSet GetDeptUser(List<string> addresses)
        {
            var ds = new DataSet();
            var table = Table(ds, "address");
            foreach (var address in addresses.SelectMany(Expand).Select(p => p.Address).Distinct()) table.Rows.Add(address);
            return ds;
        }

        DataSet GetAutoCoplate(MessageRecipientInfo model)
        {
            var ds = new DataSet();
            var table = Table(ds, "address", "displayname");
            string text = model.UserSip ?? "";
            foreach (var d in org.Depts.Where(d => Has(d.Address, text) || Has(d.Name, text))) table.Rows.Add(d.Address, d.Name);
            foreach (var p in org.People.Where(p => Has(p.Address, text) || Has(p.Name, text))) table.Rows.Add(p.Address, p.Name);
            return ds;
        }

        DataSet GetMessageBox(MessageBoxInfo model)
        {
            var ds = new DataSet();
            var table = Table(ds, "BoxKey", "BoxPKey", "Name", "BoxType");
            foreach (var b in BoxesOf(model.UserKey)) table.Rows.Add(b.Key, b.PKey, b.Name, b.Type);
            return ds;
        }

        DataSet GetMessageBoxAdd(MessageBoxInfo model)
        {
            BoxOf(model.UserKey, model.BoxPKey);
            boxes.Add(new Box { Key = model.BoxKey, PKey = model.BoxPKey, Name = model.Name, Type = model.BoxType, UserKey = model.UserKey });
            return new DataSet();
        }

        DataSet GetMessageBoxUpdate(MessageBoxInfo model)
        {
            BoxOf(model.UserKey, model.BoxKey).Name = model.Name;
            return new DataSet();
        }

        DataSet GetMessageBoxDel(MessageBoxInfo model)
        {
            var box = BoxOf(model.UserKey, model.BoxKey);
            string trash = BoxesOf(model.UserKey).First(b => b.Type == 5 && b.PKey == "TOP").Key;
            foreach (var l in letters.Where(l => l.UserKey == model.UserKey && l.Box == box.Key))
            {
                l.FromBox = box.PKey;
                l.Box = trash;
            }
            foreach (var l in letters.Where(l => l.UserKey == model.UserKey && l.FromBox == box.Key)) l.FromBox = box.PKey;
            boxes.Remove(box);
            return new DataSet();
        }

        DataSet GetMessageClean(MessageBoxInfo model)
        {
            var ds = new DataSet();
            Table(ds, "count").Rows.Add(letters.RemoveAll(l => l.UserKey == model.UserKey && l.Box == model.BoxKey));
            return ds;
        }

        DataSet GetMessageList(MessageLIstInfo model)
        {
            var box = BoxOf(model.UserKey, model.BoxKey);
            string text = model.Searchtext ?? "";
            var list = letters.Where(l => l.UserKey == model.UserKey && l.Box == box.Key)
                .Select(l => new { Letter = l, Mail = mails.First(m => m.Key == l.MessageKey) })
                .Where(s => text == "" || Has(s.Mail.Subject, text) || Has(s.Mail.Body, text) || Has(org.People.First(p => p.Key == s.Mail.SenderKey).Name, text))
                .Where(s => model.MessageType == 0 || s.Mail.Type == model.MessageType)
                .Where(s => !model.UnRead || s.Letter.ReadDate == "")
                .OrderByDescending(s => s.Mail.Seq).ToList();

            var ds = new DataSet();
            var table = Table(ds, "Num", "MessageKey", "Name", "Subject", "SendDate", "FileCount", "IsRead", "BoxType", "Box", "MessageType");
            int page = Math.Max(1, model.Page);
            var shown = list.Skip((page - 1) * PageSize).Take(PageSize).ToList();
            for (int i = 0; i < shown.Count; i++)
            {
                var mail = shown[i].Mail;
                table.Rows.Add((page - 1) * PageSize + i + 1, mail.Key, org.People.First(p => p.Key == mail.SenderKey).Name, mail.Subject, mail.Date,
                    mail.Files.Count, shown[i].Letter.ReadDate == "" ? 0 : 1, box.Type, box.Key, mail.Type);
            }
            Table(ds, "MaxPage").Rows.Add(Math.Max(1, (list.Count + PageSize - 1) / PageSize));
            if (box.Type % 5 == 2)
            {
                var recipients = Table(ds, "MessageKey", "Name");
                foreach (var s in shown)
                    foreach (var r in s.Mail.Recipients) recipients.Rows.Add(s.Mail.Key, r.DisplayName);
            }
            return ds;
        }

        DataSet GetMessage(MessageSendInfo model)
        {
            var letter = LetterOf(new MessageLIstItemInfo { UserKey = model.UserKey, MessageKey = model.MessageKey, Box = model.BoxKey });
            var mail = mails.First(m => m.Key == letter.MessageKey);
            var sender = org.People.First(p => p.Key == mail.SenderKey);
            if (letter.ReadDate == "") letter.ReadDate = Now();

            var ds = new DataSet();
            Table(ds, "MessageKey", "UserKey", "BoxKey", "BoxType", "Subject", "Body", "SendDate", "SenderName", "SenderAddress", "MessageType", "FileUserKey")
                .Rows.Add(mail.Key, letter.UserKey, letter.Box, BoxOf(letter.UserKey, letter.Box).Type, mail.Subject, mail.Body, mail.Date,
                    sender.Name, sender.Address, mail.Type, mail.SenderKey);
            var recipients = Table(ds, "UserSip", "DisplayName", "ReadDate");
            foreach (var r in mail.Recipients)
            {
                var person = PersonBy(r.UserSip);
                var read = person == null ? null : letters.FirstOrDefault(l => l.UserKey == person.Key && l.MessageKey == mail.Key && !l.Sent);
                recipients.Rows.Add(r.UserSip, r.DisplayName, read == null ? "" : read.ReadDate);
            }
            var fileTable = Table(ds, "FileKey", "FileName", "FileSize", "MessageKey");
            foreach (var f in mail.Files) fileTable.Rows.Add(f.FileKey, f.FileName, (long)f.Data.Length, f.MessageKey);
            return ds;
        }

        public string Upload(string userKey, List<(string Name, byte[] Data)> uploads)
        {
            lock (this)
            {
                string messageKey = "M" + (++seq);
                var keys = new List<string> { messageKey };
                foreach (var upload in uploads)
                {
                    var file = new StoredFile { FileKey = "F" + (++seq), FileName = upload.Name, MessageKey = messageKey, Data = upload.Data };
                    files.Add(file);
                    keys.Add(file.FileKey);
                }
                return string.Join(";", keys);
            }
        }

        public StoredFile FindFile(string messageKey, string name)
        {
            lock (this)
            {
                return files.FirstOrDefault(f => f.MessageKey == messageKey && f.FileKey + "_" + f.FileName == name);
            }
        }

        DataSet SetMessageSend(MessageSendInfo model)
        {
            if (!org.People.Any(p => p.Key == model.UserKey)) return null;
            var mail = new Mail
            {
                Seq = ++seq, Key = model.MessageKey, SenderKey = model.UserKey, Subject = model.Subject, Body = model.BodyContent,
                Date = Now(), Type = model.MessageType, Recipients = model.Recipients,
                Files = model.Files.Select(f => files.First(s => s.FileKey == f.FileKey && s.MessageKey == (f.MessageKey == "" ? model.MessageKey : f.MessageKey))).ToList()
            };
            mails.Add(mail);
            letters.Add(new Letter { UserKey = model.UserKey, MessageKey = mail.Key, Box = model.UserKey + "-2", ReadDate = mail.Date, Sent = true });
            BoxesOf(model.UserKey);
            foreach (var person in model.Recipients.SelectMany(r => Expand(r.UserSip)).Distinct())
            {
                BoxesOf(person.Key);
                letters.Add(new Letter { UserKey = person.Key, MessageKey = mail.Key, Box = person.Key + "-1" });
            }
            return new DataSet();
        }

        DataSet SetMessageDelete(List<MessageLIstItemInfo> items)
        {
            foreach (var item in items)
            {
                var letter = LetterOf(item);
                var trash = BoxesOf(item.UserKey).First(b => b.Type == 5 && b.PKey == "TOP");
                if (BoxOf(item.UserKey, letter.Box).Type == 5)
                {
                    letters.Remove(letter);
                }
                else
                {
                    letter.FromBox = letter.Box;
                    letter.Box = trash.Key;
                }
            }
            return new DataSet();
        }

        DataSet SetMessageRestore(List<MessageLIstItemInfo> items)
        {
            foreach (var item in items)
            {
                var trash = BoxesOf(item.UserKey).Where(b => b.Type % 5 == 0).Select(b => b.Key).ToList();
                var restored = string.IsNullOrEmpty(item.MessageKey)
                    ? letters.Where(l => l.UserKey == item.UserKey && trash.Contains(l.Box)).ToList()
                    : new List<Letter> { LetterOf(item) };
                foreach (var letter in restored)
                    letter.Box = string.IsNullOrEmpty(item.TargetBox) ? letter.FromBox : item.TargetBox;
            }
            return new DataSet();
        }

        DataSet SetMessageMove(List<MessageLIstItemInfo> items)
        {
            foreach (var item in items)
            {
                var letter = LetterOf(item);
                letter.Box = BoxOf(item.UserKey, item.TargetBox).Key;
            }
            return new DataSet();
        }

        DataSet SetLog(IBaseModel model)
        {
            Console.WriteLine("LOG " + model.SelfSip + " " + model.Version + " " + model.ErrorMent);
            return new DataSet();
        }
    }
}
