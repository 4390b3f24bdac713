/*
 * Groups the objects for one web request: the request, its response and response stream, an
 * 8192-byte read buffer allocated on construction, and a StringBuilder that starts empty.
 */
using System;
using System.Net;
using System.Text;
using System.IO;

internal class RequestState
{
    // This class stores the State of the request.
    // Contructors.
    public RequestState()
    {
        m_bufferRead = new byte[m_buffetSize];
        m_requestData = new StringBuilder(String.Empty);
        m_request = null;
        m_streamResponse = null;
    }
    // Data.
    public const int m_buffetSize = 8192;
    public StringBuilder m_requestData;
    public byte[] m_bufferRead;
    public WebRequest m_request;
    public WebResponse m_response;
    public Stream m_streamResponse;
}
