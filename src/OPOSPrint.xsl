<?xml version="1.0" encoding="utf-8"?>
<!-- Renders one receipt line's document: every non-blank text node on a line of its own. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html"/>
  <xsl:template match="/">
    <pre>
      <xsl:for-each select="//text()[normalize-space()]">
        <xsl:value-of select="."/>
        <xsl:text>&#10;</xsl:text>
      </xsl:for-each>
    </pre>
  </xsl:template>
</xsl:stylesheet>
