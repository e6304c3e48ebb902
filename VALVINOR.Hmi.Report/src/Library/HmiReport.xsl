<?xml version="1.0" encoding="utf-8"?>
<!-- Shows the XML that XmlReportWriter writes as an HTML page. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>

  <xsl:template match="/HmiReport">
    <html>
      <head>
        <title>HMI Report</title>
        <style>
          table { border-collapse: collapse; }
          td, th { border: 1px solid #999; padding: 2px 6px; text-align: left; vertical-align: top; }
          .Failed { color: red; } .Alarm { color: darkorange; }
        </style>
      </head>
      <body>
        <h1>HMI Report</h1>
        <table>
          <tr><th>Version</th><td><xsl:value-of select="Header/Version"/></td></tr>
          <tr><th>Device type</th><td><xsl:value-of select="Header/BrDeviceType"/></td></tr>
          <tr><th>Computer</th><td><xsl:value-of select="Header/ComputerName"/></td></tr>
          <tr><th>Date</th><td><xsl:value-of select="Header/Date"/></td></tr>
          <tr><th>Time</th><td><xsl:value-of select="Header/Time"/></td></tr>
        </table>
        <xsl:apply-templates select="Group"/>
        <h2>Report state: <xsl:value-of select="Footer/State"/></h2>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="Group">
    <h2><xsl:value-of select="GroupNumber"/>. <xsl:value-of select="GroupName"/></h2>
    <p><xsl:value-of select="GroupDescription"/></p>
    <xsl:apply-templates select="Category"/>
  </xsl:template>

  <!-- CatUndef marks a category or subcategory without a name. -->
  <xsl:template match="Category | SubCategory">
    <xsl:if test="CategoryName != 'CatUndef'"><h3><xsl:value-of select="CategoryName"/></h3></xsl:if>
    <xsl:if test="SubCategoryName != 'CatUndef'"><h4><xsl:value-of select="SubCategoryName"/></h4></xsl:if>
    <xsl:if test="Item">
      <table>
        <xsl:apply-templates select="Item"/>
      </table>
    </xsl:if>
    <xsl:apply-templates select="SubCategory"/>
  </xsl:template>

  <xsl:template match="Item">
    <tr>
      <th><xsl:value-of select="Name"/></th>
      <td>
        <xsl:choose>
          <xsl:when test="Result/@Format = 'Raw'"><pre><xsl:value-of select="Result"/></pre></xsl:when>
          <xsl:otherwise><xsl:value-of select="Result"/><xsl:apply-templates select="Result/@Format"/></xsl:otherwise>
        </xsl:choose>
      </td>
      <td class="{Status}"><xsl:value-of select="Status"/></td>
    </tr>
  </xsl:template>

  <!-- Unit after the value, as the text report writes it. -->
  <xsl:template match="@Format">
    <xsl:choose>
      <xsl:when test=". = 'Hex'">h</xsl:when>
      <xsl:when test=". = 'MHz'"> MHz</xsl:when>
      <xsl:when test=". = 'DegreeCentigrade'"> °C</xsl:when>
      <xsl:when test=". = 'GigaByte'"> GB</xsl:when>
      <xsl:when test=". = 'MegaByte'"> MB</xsl:when>
      <xsl:when test=". = 'KiloByte'"> kB</xsl:when>
      <xsl:when test=". = 'Percent'">%</xsl:when>
      <xsl:when test=". = 'Bytes'"> byte</xsl:when>
      <xsl:when test=". = 'Rpm'"> rpm</xsl:when>
      <xsl:when test=". = 'Volt'"> V</xsl:when>
      <xsl:when test=". = 'Ampere'"> A</xsl:when>
      <xsl:when test=". = 'Minutes'"> min</xsl:when>
      <xsl:when test=". = 'Seconds'"> sec</xsl:when>
      <xsl:when test=". = 'MilliSeconds'"> ms</xsl:when>
      <xsl:when test=". = 'Watt'"> W</xsl:when>
      <xsl:when test=". = 'Decibel'"> dB</xsl:when>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
