/*
 * The outcome of authentication: Ok with the ticket's cinta and clide, or Failed with neither, as
 * Authenticator builds it.
 */
using System;


  public class AuthResult
  {
    public enum Code
    {
      Ok,
      Failed
    }

    public Code code;
    public String cinta;
    public String clide;

    /// <summary>
    /// The parameter order is cinta then clide, the reverse of LoginResult's constructor.
    /// </summary>
    public AuthResult(Code code, String cinta = null, String clide = null)
    {
      this.code = code;
      this.cinta = cinta;
      this.clide = clide;
    }

  }
