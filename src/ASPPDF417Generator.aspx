<%@ Page language="c#" AutoEventWireup="false" Codebehind="ASPPDF417Generator.aspx.cs" Inherits="ASPPDF417Generator.ASPPDF417Generator" %>
<html>
<head><title>ASPPDF417Generator</title></head>
<body>
<img src="GeneratePDF417.aspx?data=ASPPDF417Generator">
</body>
</html>
