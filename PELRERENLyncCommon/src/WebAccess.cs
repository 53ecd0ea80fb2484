/*
 * Sends models to the portal web service and uploads message attachments. GetData posts a model as
 * UTF-8 JSON and turns the JSON answer into a DataSet. SaveMessageFile builds a
 * multipart/form-data body by hand. It first prepares every part header and the exact total
 * length, so the request can stream with a fixed ContentLength and no write buffering. It then
 * writes each file while updating model.ProBar, and accepts the server's semicolon-separated key
 * list only if it holds one key per uploaded file plus one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace PELREREN.Lync.Common
{
    /// <summary>
    /// 포털 웹 서비스 접근
    /// </summary>
    public static class WebAccess
    {
        /// <summary>
        /// 모델을 JSON으로 서비스 메소드(url)에 보내고, 응답한 테이블을 돌려준다.
        /// </summary>
        /// <param name="url">서비스 URL + 메소드 이름</param>
        /// <param name="model">보낼 모델</param>
        /// <returns>응답 DataSet, 응답이 없으면 null</returns>
        public static DataSet GetData<T>(string url, T model)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                // WebClient throws WebException on an HTTP error status, and GetData does not
                // catch it, so the caller receives the exception.
                string answer = client.UploadString(url, "POST", JsonConvert.SerializeObject(model));

                // An empty or whitespace answer gives null instead of being passed to the
                // deserializer.
                if (string.IsNullOrWhiteSpace(answer))
                    return null;

                return JsonConvert.DeserializeObject<DataSet>(answer);
            }
        }

        /// <summary>
        /// 서버에 없는 첨부파일(MessageKey "")을 올린다. 진행률은 model.ProBar에 표시한다.
        /// </summary>
        /// <param name="files">첨부파일</param>
        /// <param name="model">작성 중인 쪽지</param>
        /// <param name="uploadUrl">파일 업로드 URL</param>
        /// <param name="commonServiceUrl">공통 서비스 URL (uploadUrl이 상대 경로일 때의 기준)</param>
        /// <param name="userKey">사용자 키</param>
        /// <returns>"쪽지키;파일키;..." (올린 파일 순서), 실패하면 ""</returns>
        public static string SaveMessageFile(List<MessageFileInfo> files, MessageSendInfo model, string uploadUrl, string commonServiceUrl, string userKey)
        {
            try
            {
                // Only files not yet on the server are sent, so the returned keys cover newFiles
                // alone, in their list order.
                List<MessageFileInfo> newFiles = files.FindAll(s => s.MessageKey == "");
                string boundary = "----PELREREN" + DateTime.Now.Ticks.ToString("x");
                byte[] tail = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                List<byte[]> heads = new List<byte[]>();
                long total = 0;

                // heads[0] is the UserKey field and heads[i + 1] belongs to newFiles[i], the
                // indexing the write loop relies on.
                heads.Add(Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"UserKey\"\r\n\r\n" + userKey + "\r\n"));
                foreach (MessageFileInfo file in newFiles)
                {
                    heads.Add(Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"files\"; filename=\"" + file.FileName
                        + "\"\r\nContent-Type: application/octet-stream\r\n\r\n"));
                    // The + 2 counts the CRLF written after each file's bytes. A file must not
                    // change size before it is sent, because ContentLength is fixed from this
                    // length.
                    total += new FileInfo(Path.Combine(file.FilePath, file.FileName)).Length + 2;
                }
                heads.ForEach(s => total += s.Length);
                total += tail.Length;

                // A relative uploadUrl is resolved against commonServiceUrl, while an absolute
                // uploadUrl replaces it.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(commonServiceUrl), uploadUrl));
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                request.ContentLength = total;
                // With buffering off, the request must declare its exact length up front, which is
                // why total counts every header, file byte, CRLF and the tail.
                request.AllowWriteStreamBuffering = false;

                long sent = 0;
                model.ProBar = 0;
                using (Stream body = request.GetRequestStream())
                {
                    body.Write(heads[0], 0, heads[0].Length);
                    for (int i = 0; i < newFiles.Count; i++)
                    {
                        body.Write(heads[i + 1], 0, heads[i + 1].Length);
                        using (FileStream fs = File.OpenRead(Path.Combine(newFiles[i].FilePath, newFiles[i].FileName)))
                        {
                            byte[] buffer = new byte[8192];
                            int size;
                            while ((size = fs.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                body.Write(buffer, 0, size);
                                sent += size;
                                // Only file bytes advance sent, but total also includes headers.
                                // For example, one 1000-byte file with 302 other bytes gives total
                                // 1302, and progress ends at 1000 * 100 / 1302 = 76 until the
                                // response sets 100.
                                model.ProBar = (int)(sent * 100 / total);
                            }
                        }
                        body.Write(new byte[] { 13, 10 }, 0, 2);
                    }
                    body.Write(tail, 0, tail.Length);
                }

                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    string keys = reader.ReadToEnd().Trim();
                    model.ProBar = 100;
                    // Two new files require three ';'-separated parts: the message key and two
                    // file keys. Any other count returns "".
                    return keys.Split(';').Length == newFiles.Count + 1 ? keys : "";
                }
            }
            catch (Exception ex)
            {
                // A missing file, a network failure or an error response is logged with the model
                // and returns "", the same as a key-count mismatch. ProBar keeps its last value.
                Log.Write(ex, model);
                return "";
            }
        }
    }
}
